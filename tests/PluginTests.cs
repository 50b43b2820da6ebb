/*
 * Tests the Plugin and SmokeableJoint against the stub engine. Load puts a given text into the
 * bundle file beside the plugin assembly, adds a Plugin and returns the captured console output,
 * then restores the file. Joint builds a held clone of the registered joint, and Frames steps
 * 0.1-second frames. The tests check registration, logged skips of broken assets, puff effects for
 * owner and non-owner, caps and blockers, and puffs stopped by pocketing or dropping.
 */
using System;
using System.IO;
using System.Linq;
using LethalLib.Modules;
using serekRafek;
using UnityEngine;
using Xunit;

public class PluginTests
{
    /// <summary>
    /// The real bundle's text is read from here, and altered copies are written back to the same
    /// path.
    /// </summary>
    private static readonly string bundlePath = Path.Combine(Path.GetDirectoryName(typeof(Plugin).Assembly.Location), "serekScrap");

    /// <summary>
    /// xUnit creates a new instance for each test, so this empties the static stub lists that would
    /// otherwise carry registrations between tests.
    /// </summary>
    public PluginTests()
    {
        Items.scrapItems.Clear();
        NetworkPrefabs.prefabs.Clear();
    }

    private static string Load(string bundle)
    {
        // A null original means no file existed, so none is recreated in the finally block.
        string original = File.Exists(bundlePath) ? File.ReadAllText(bundlePath) : null;
        TextWriter console = Console.Out;
        StringWriter log = new StringWriter();
        // The stub loggers write to Console, so output is captured here and restored in finally
        // even if Awake throws.
        Console.SetOut(log);
        try
        {
            // Deleting first makes a null bundle mean a missing file.
            File.Delete(bundlePath);
            if (bundle != null)
            {
                File.WriteAllText(bundlePath, bundle);
            }
            new GameObject("BepInEx").AddComponent<Plugin>();
        }
        finally
        {
            Console.SetOut(console);
            File.Delete(bundlePath);
            if (original != null)
            {
                File.WriteAllText(bundlePath, original);
            }
        }
        return log.ToString();
    }

    [Fact]
    public void AwakeRegistersTheTwentyScrapItems()
    {
        string log = Load(File.ReadAllText(bundlePath));

        Assert.Contains("[SUCCESS] Registered item: Cíčka (Worth: 20 - 45, Rarity: 80)", log);
        Assert.Contains("ALL CUSTOM SCRAP LOADED AND REGISTERED", log);
        Assert.Equal(20, Items.scrapItems.Count);
        Assert.All(Items.scrapItems, scrap => Assert.True(scrap.item.isScrap && scrap.levelTypes == Levels.LevelTypes.All));
        // Every registered spawn prefab must also be a network prefab, in the same order.
        Assert.Equal(Items.scrapItems.Select(scrap => scrap.item.spawnPrefab), NetworkPrefabs.prefabs);
        ScrapItem t3 = Items.scrapItems.Single(scrap => scrap.item.itemName == "T3");
        Assert.Equal((90, 80, 160), (t3.rarity, t3.item.minValue, t3.item.maxValue));
    }

    [Fact]
    public void MissingPiecesAreLoggedAndSkipped()
    {
        Assert.Contains("[ERROR] Failed to load AssetBundle from path", Load(null));
        Assert.Empty(Items.scrapItems);

        // Each edit breaks one item: two paths name assets absent from the bundle, and Jager gets
        // an AudioSource instead of a GrabbableObject, so 20 items drop to 17.
        string log = Load(File.ReadAllText(bundlePath)
            .Replace("assets/serek/BongItem.asset", "assets/serek/Gone.asset")
            .Replace("assets/serek/Twingo.prefab", "assets/serek/Gone.prefab")
            .Replace("assets/serek/Jager.prefab GrabbableObject", "assets/serek/Jager.prefab UnityEngine.AudioSource"));

        Assert.Contains("Failed to load Item ScriptableObject: assets/serek/BongItem.asset", log);
        Assert.Contains("Failed to load GameObject Prefab: assets/serek/Twingo.prefab", log);
        Assert.Contains("Prefab for 'Jager' is missing a GrabbableObject component", log);
        Assert.Equal(17, Items.scrapItems.Count);
    }

    /// <summary>
    /// Start is called by hand because the stub AddComponent and Instantiate never run it.
    /// </summary>
    private static SmokeableJoint Joint(bool owner)
    {
        Load(File.ReadAllText(bundlePath));
        GameObject prefab = NetworkPrefabs.prefabs.First(spawnPrefab => spawnPrefab.GetComponent<SmokeableJoint>() != null);
        SmokeableJoint joint = UnityEngine.Object.Instantiate(prefab, new Vector3(), Quaternion.identity).GetComponent<SmokeableJoint>();
        GameObject playerObject = new GameObject("Player");
        joint.playerHeldBy = playerObject.AddComponent<PlayerController>();
        joint.playerHeldBy.IsOwner = owner;
        joint.playerHeldBy.gameplayCamera = playerObject.AddComponent<Camera>();
        joint.playerHeldBy.playerBodyAnimator = playerObject.AddComponent<Animator>();
        joint.playerHeldBy.insanityLevel = 50f;
        joint.isHeld = true;
        joint.Start();
        return joint;
    }

    /// <summary>
    /// deltaTime is set every frame, so each frame is one Update followed by one step of every
    /// coroutine.
    /// </summary>
    private static void Frames(SmokeableJoint joint, int count)
    {
        for (int frame = 0; frame < count; frame++)
        {
            Time.deltaTime = 0.1f;
            joint.Update();
            MonoBehaviour.AdvanceCoroutines();
        }
    }

    [Fact]
    public void OwnerPuffsTheRegisteredJoint()
    {
        SmokeableJoint joint = Joint(true);
        AudioSource audio = joint.GetComponent<AudioSource>();
        int puffs = joint.puffsRemaining;

        joint.ItemActivate(true);
        // One frame starts the puff with the inhale sound; twelve more, 1.3 seconds in all, finish
        // it with the exhale.
        Frames(joint, 1);
        Assert.True(joint.playerHeldBy.activatingItem);
        Assert.Same(joint.inhaleSFX, audio.lastPlayed);
        Frames(joint, 12);

        Assert.False(joint.playerHeldBy.activatingItem);
        Assert.Same(joint.exhaleSFX, audio.lastPlayed);
        Assert.InRange(puffs, 3, 5);
        Assert.Equal(puffs - 1, joint.puffsRemaining);
        // An owner's puff takes drunkness from 0 to 0.2 and insanity from 50 to 35.
        Assert.Equal((0.2f, 35f), (joint.playerHeldBy.drunkness, joint.playerHeldBy.insanityLevel));
    }

    [Fact]
    public void RpcsPlayThePuffOnAnotherPlayersCopy()
    {
        SmokeableJoint joint = Joint(false);
        int puffs = joint.puffsRemaining;

        // The player is not the owner, so the puff plays and uses a puff, but the stats stay at 0
        // and 50.
        joint.SmokeServerRpc();
        Frames(joint, 1);
        Assert.True(joint.playerHeldBy.activatingItem);
        Frames(joint, 12);

        Assert.False(joint.playerHeldBy.activatingItem);
        Assert.Same(joint.exhaleSFX, joint.GetComponent<AudioSource>().lastPlayed);
        Assert.Equal(puffs - 1, joint.puffsRemaining);
        Assert.Equal((0f, 50f), (joint.playerHeldBy.drunkness, joint.playerHeldBy.insanityLevel));
        // Starting from a client RPC with 9, a full puff leaves 8.
        joint.SmokeClientRpc(9);
        Frames(joint, 13);
        Assert.Equal(8, joint.puffsRemaining);
    }

    [Fact]
    public void PuffCapsDrunknessAndInsanityThenCooldownNoPuffsLeftAndPocketedBlockIt()
    {
        SmokeableJoint joint = Joint(true);
        // Capping: 4.9 + 0.2 = 5.1 ends at 5, and 10 - 15 = -5 ends at 0.
        joint.playerHeldBy.drunkness = 4.9f;
        joint.playerHeldBy.insanityLevel = 10f;
        joint.ItemActivate(true);
        Frames(joint, 13);
        Assert.Equal((5f, 0f), (joint.playerHeldBy.drunkness, joint.playerHeldBy.insanityLevel));

        // An immediate second use starts nothing. After 13 frames pass, no puffs left or a
        // pocketed item each still block activation.
        joint.ItemActivate(true);
        Assert.False(joint.playerHeldBy.activatingItem);
        Frames(joint, 13);
        joint.puffsRemaining = 0;
        joint.ItemActivate(true);
        Assert.False(joint.playerHeldBy.activatingItem);
        joint.puffsRemaining = 1;
        joint.PocketItem();
        joint.ItemActivate(true);
        Assert.False(joint.playerHeldBy.activatingItem);
    }

    [Fact]
    public void PocketingOrDroppingMidPuffStopsIt()
    {
        foreach (bool pocket in new[] { true, false })
        {
            SmokeableJoint joint = Joint(true);
            // The player is kept here because DiscardItem clears playerHeldBy.
            PlayerController player = joint.playerHeldBy;
            joint.ItemActivate(true);
            Frames(joint, 3);

            if (pocket)
            {
                joint.PocketItem();
            }
            else
            {
                joint.DiscardItem();
            }
            Assert.False(player.activatingItem);
            Frames(joint, 13);
            // Each case uses a fresh joint and stops it three frames into the puff, and no
            // drunkness is added afterwards.
            Assert.Equal(0f, player.drunkness);
        }
    }
}
