/*
 * Plays one puff of the bundled joint outside the game. Adding the Plugin runs its Awake, and the
 * first registered scrap prefab with a SmokeableJoint is cloned and held by an owning player. Then
 * 0.1-second frames, each with one coroutine step, run until the player stops activating the item,
 * and the stats are printed.
 */
using System;
using System.Linq;
using LethalLib.Modules;
using serekRafek;
using UnityEngine;

new GameObject("BepInEx").AddComponent<Plugin>();

GameObject prefab = Items.scrapItems.Select(scrap => scrap.item.spawnPrefab).First(spawnPrefab => spawnPrefab.GetComponent<SmokeableJoint>() != null);
SmokeableJoint joint = UnityEngine.Object.Instantiate(prefab, new Vector3(), Quaternion.identity).GetComponent<SmokeableJoint>();
GameObject playerObject = new GameObject("Player");
PlayerController player = playerObject.AddComponent<PlayerController>();
player.IsOwner = true;
player.gameplayCamera = playerObject.AddComponent<Camera>();
player.playerBodyAnimator = playerObject.AddComponent<Animator>();
player.insanityLevel = 50f;
joint.playerHeldBy = player;
joint.isHeld = true;
joint.Start();
int puffs = joint.puffsRemaining;
joint.ItemActivate(true);
do
{
    Time.deltaTime = 0.1f;
    joint.Update();
    MonoBehaviour.AdvanceCoroutines();
}
while (player.activatingItem);
Console.WriteLine($"Drunkness {player.drunkness}, insanity {player.insanityLevel}, puffs left {joint.puffsRemaining} of {puffs}");
