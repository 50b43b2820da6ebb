// Stand-in for the game: GrabbableObject, Item and the player controller that this mod uses.
using Unity.Netcode;
using UnityEngine;

public class GrabbableObject : NetworkBehaviour
{
    public bool isPocketed;
    public bool isHeld;
    public PlayerController playerHeldBy;

    public virtual void Start()
    {
    }

    public virtual void Update()
    {
    }

    public virtual void ItemActivate(bool used, bool buttonDown = true)
    {
    }

    public virtual void PocketItem()
    {
        isPocketed = true;
    }

    public virtual void DiscardItem()
    {
        isHeld = false;
        isPocketed = false;
        playerHeldBy = null;
    }
}

public class Item : ScriptableObject
{
    public GameObject spawnPrefab;
    public string itemName;
    public bool isScrap;
    public int minValue;
    public int maxValue;
}

public class PlayerController : NetworkBehaviour
{
    public bool activatingItem;
    public Animator playerBodyAnimator;
    public Camera gameplayCamera;
    public float drunkness;
    public float insanityLevel;
}
