/*
 * Makes a grabbable item that the holder can smoke. Each puff plays an inhale, holds the mask pose
 * for 1.2 seconds, then plays an exhale, spawns smoke and changes the holder's drunkness and
 * insanity. Using the item starts SmokeRoutine on the holder's client and sends SmokeServerRpc.
 * The server passes its puff count to every client through SmokeClientRpc, and the other clients
 * run the same routine for the effects. Update counts the cooldown down. Pocketing, dropping or
 * losing the holder mid-puff calls StopSmoking, which ends the routine and resets the holder's
 * pose.
 */
using Unity.Netcode;
using UnityEngine;
using System.Collections;

namespace serekRafek
{
    public class SmokeableJoint : GrabbableObject
    {
        [Header("Joint Settings")]
        public int puffsRemaining = 1000;
        public float cooldownTime = 2.5f;
        /// <summary>
        /// SmokeRoutine sets this, Update counts it down, and ItemActivate refuses a new puff while
        /// it is above zero.
        /// </summary>
        private float currentCooldown = 0f;

        [Header("Effects")]
        public GameObject smokeParticlePrefab;
        public AudioClip inhaleSFX;
        public AudioClip exhaleSFX;
        private AudioSource audioSource;
        private Coroutine smokeCoroutine;

        public override void Start()
        {
            base.Start();
            audioSource = GetComponent<AudioSource>();
            if (audioSource == null)
            {
                Debug.LogError("SmokeableJoint: No AudioSource found on this object!");
            }
            // The integer overload of Random.Range excludes its maximum, so each joint starts with
            // 3, 4 or 5 puffs, rolled separately on each client.
            puffsRemaining = Random.Range(3, 6);
        }

        public override void Update()
        {
            base.Update();

            if (currentCooldown > 0)
            {
                currentCooldown -= Time.deltaTime;
            }

            // Runs every frame while pocketed, so the holder cannot keep the mask pose or the
            // activating flag from an earlier puff.
            if (isPocketed && playerHeldBy != null)
            {
                if (playerHeldBy.activatingItem) playerHeldBy.activatingItem = false;
                playerHeldBy.playerBodyAnimator.SetBool("HoldMask", false);
            }
        }

        public override void ItemActivate(bool used, bool buttonDown = true)
        {
            base.ItemActivate(used, buttonDown);
            if (buttonDown && currentCooldown <= 0 && puffsRemaining > 0 && playerHeldBy != null)
            {
                // Even with all other conditions met, a pocketed joint neither smokes nor sends
                // the RPC.
                if (isPocketed) return;

                // Restarting the routine resets its 1.2 second timer instead of running two puffs
                // at once.
                if (smokeCoroutine != null) StopCoroutine(smokeCoroutine);
                smokeCoroutine = StartCoroutine(SmokeRoutine());

                SmokeServerRpc();
            }
        }

        public override void PocketItem()
        {
            StopSmoking();
            base.PocketItem();
        }

        public override void DiscardItem()
        {
            StopSmoking();
            base.DiscardItem();
        }

        private void StopSmoking()
        {
            if (smokeCoroutine != null)
            {
                StopCoroutine(smokeCoroutine);
                smokeCoroutine = null;
            }
            if (playerHeldBy != null)
            {
                playerHeldBy.playerBodyAnimator.SetBool("HoldMask", false);
                playerHeldBy.activatingItem = false;
            }
        }

        /// <summary>
        /// Any client may call this, because RequireOwnership is false. The server relays its own
        /// puffsRemaining rather than a value from the caller.
        /// </summary>
        [ServerRpc(RequireOwnership = false)]
        public void SmokeServerRpc()
        {
            SmokeClientRpc(puffsRemaining);
        }

        [ClientRpc]
        public void SmokeClientRpc(int puffs)
        {
            // Each client takes the server's count before any local puff adjusts it.
            puffsRemaining = puffs;
            // The holder's own client already started the routine in ItemActivate, so only the
            // other clients start it here.
            if (playerHeldBy != null && !playerHeldBy.IsOwner)
            {
                if (smokeCoroutine != null) StopCoroutine(smokeCoroutine);
                smokeCoroutine = StartCoroutine(SmokeRoutine());
            }
        }

        // The visual and local effect routine
        private IEnumerator SmokeRoutine()
        {
            // The cooldown starts when the puff begins, so with 2.5 s of cooldown and a 1.2 s
            // puff, the next puff can start 1.3 s after this one ends.
            currentCooldown = cooldownTime;

            if (playerHeldBy != null)
            {
                playerHeldBy.activatingItem = true;
                playerHeldBy.playerBodyAnimator.SetBool("HoldMask", true);
            }

            if (inhaleSFX != null && audioSource != null)
            {
                audioSource.PlayOneShot(inhaleSFX);
            }

            float timer = 0;
            while (timer < 1.2f)
            {
                timer += Time.deltaTime;

                // Stopping early skips the exhale, the smoke, the status changes and the puff
                // decrement, so an interrupted puff costs nothing.
                if (isPocketed || !isHeld || playerHeldBy == null)
                {
                    StopSmoking();
                    yield break;
                }

                yield return null;
            }

            if (playerHeldBy != null)
            {
                playerHeldBy.playerBodyAnimator.SetBool("HoldMask", false);
                playerHeldBy.activatingItem = false;
            }

            if (exhaleSFX != null && audioSource != null)
            {
                audioSource.PlayOneShot(exhaleSFX);
            }
            if (smokeParticlePrefab != null)
            {
                Vector3 spawnPosition;

                // The holder's own client places the smoke in front of the camera: 0.5 units
                // forward and 0.2 down. Other clients place it 0.15 units above the item.
                if (playerHeldBy != null && playerHeldBy.IsOwner && playerHeldBy.gameplayCamera != null)
                {
                    spawnPosition = playerHeldBy.gameplayCamera.transform.position +
                                    (playerHeldBy.gameplayCamera.transform.forward * 0.5f) +
                                    (playerHeldBy.gameplayCamera.transform.up * -0.2f);
                }
                else
                {
                    spawnPosition = transform.position + (transform.up * 0.15f);
                }

                GameObject smoke = Instantiate(smokeParticlePrefab, spawnPosition, Quaternion.identity);
                Destroy(smoke, 5f);
            }

            // Only the holder's own client changes the player stats.
            if (playerHeldBy != null && playerHeldBy.IsOwner)
            {
                // Each puff adds 0.2 drunkness, capped at 5. For example, 4.9 becomes 5.
                playerHeldBy.drunkness = Mathf.Clamp(playerHeldBy.drunkness + 0.2f, 0f, 5f);

                if (playerHeldBy.insanityLevel > 0)
                {
                    // Insanity drops by 15 and never goes below zero. For example, 10 becomes 0.
                    playerHeldBy.insanityLevel = Mathf.Max(playerHeldBy.insanityLevel - 15f, 0f);
                }
            }

            // Each client that finishes the routine decrements its own copy of the count.
            puffsRemaining--;
        }
    }
}
