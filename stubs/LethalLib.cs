// Stand-in for LethalLib: the scrap and network prefabs it is given, kept in lists that the game's part reads.
using System.Collections.Generic;
using UnityEngine;

namespace LethalLib.Modules
{
    public static class Levels
    {
        public enum LevelTypes
        {
            All
        }
    }

    public class ScrapItem
    {
        public Item item;
        public int rarity;
        public Levels.LevelTypes levelTypes;
    }

    public static class Items
    {
        public static List<ScrapItem> scrapItems = new List<ScrapItem>();

        public static void RegisterScrap(Item spawnableItem, int rarity, Levels.LevelTypes levelTypes)
        {
            scrapItems.Add(new ScrapItem { item = spawnableItem, rarity = rarity, levelTypes = levelTypes });
        }
    }

    public static class NetworkPrefabs
    {
        public static List<GameObject> prefabs = new List<GameObject>();

        public static void RegisterNetworkPrefab(GameObject prefab)
        {
            prefabs.Add(prefab);
        }
    }

    public static class Utilities
    {
        /// <summary>
        /// Empty here, whereas LethalLib moves the prefab's AudioSources onto the game's audio
        /// mixer groups.
        /// </summary>
        public static void FixMixerGroups(GameObject prefab)
        {
        }
    }
}
