using System;
using System.IO;
using System.Linq;
using LethalLib.Modules;
using serekRafek;
using UnityEngine;
using Xunit;

public class PluginTests
{
    private static readonly string bundlePath = Path.Combine(Path.GetDirectoryName(typeof(Plugin).Assembly.Location), "serekScrap");

    public PluginTests()
    {
        Items.scrapItems.Clear();
        NetworkPrefabs.prefabs.Clear();
    }

    private static string Load(string bundle)
    {
        string original = File.Exists(bundlePath) ? File.ReadAllText(bundlePath) : null;
        TextWriter console = Console.Out;
        StringWriter log = new StringWriter();
        Console.SetOut(log);
        try
        {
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
        Assert.Equal(Items.scrapItems.Select(scrap => scrap.item.spawnPrefab), NetworkPrefabs.prefabs);
        ScrapItem t3 = Items.scrapItems.Single(scrap => scrap.item.itemName == "T3");
        Assert.Equal((90, 80, 160), (t3.rarity, t3.item.minValue, t3.item.maxValue));
    }

    [Fact]
    public void MissingPiecesAreLoggedAndSkipped()
    {
        Assert.Contains("[ERROR] Failed to load AssetBundle from path", Load(null));
        Assert.Empty(Items.scrapItems);

        string log = Load(File.ReadAllText(bundlePath)
            .Replace("assets/serek/BongItem.asset", "assets/serek/Gone.asset")
            .Replace("assets/serek/Twingo.prefab", "assets/serek/Gone.prefab")
            .Replace("assets/serek/Jager.prefab GrabbableObject", "assets/serek/Jager.prefab UnityEngine.AudioSource"));

        Assert.Contains("Failed to load Item ScriptableObject: assets/serek/BongItem.asset", log);
        Assert.Contains("Failed to load GameObject Prefab: assets/serek/Twingo.prefab", log);
        Assert.Contains("Prefab for 'Jager' is missing a GrabbableObject component", log);
        Assert.Equal(17, Items.scrapItems.Count);
        Assert.Equal(17, NetworkPrefabs.prefabs.Count);
    }
}
