using System;
using System.IO;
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
    public void MissingBundleIsLoggedAndNothingRegistered()
    {
        string log = Load(null);

        Assert.Contains("[ERROR] Failed to load AssetBundle from path", log);
        Assert.Empty(Items.scrapItems);
        Assert.Empty(NetworkPrefabs.prefabs);
    }
}
