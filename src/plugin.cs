/*
 * Plugin entry point. On Awake it loads an asset bundle from the plugin DLL's folder and walks the
 * itemDefinitions table. RegisterCustomScrap turns each entry into scrap: it loads the entry's
 * Item asset and prefab, overwrites their spawn prefab, name and scrap flag, and registers the
 * item with LethalLib for every level type and as a network prefab. Harmony patches from this
 * assembly are applied only after every entry has been tried. If the bundle is missing, nothing is
 * registered or patched.
 */
using BepInEx;
using BepInEx.Logging;
using HarmonyLib;
using System.IO;
using System.Reflection;
using UnityEngine;
using LethalLib.Modules;

namespace serekRafek
{
    [BepInPlugin(PLUGIN_GUID, PLUGIN_NAME, PLUGIN_VERSION)]
    [BepInDependency("evaisa.lethallib")]
    public class Plugin : BaseUnityPlugin
    {
        private const string PLUGIN_GUID = "serekRafek.plugin";
        private const string PLUGIN_NAME = "serekRafek";
        private const string PLUGIN_VERSION = "1.0.0";

        /// <summary>
        /// The bundle file is looked up by this exact name, with no extension added.
        /// </summary>
        private const string ASSET_BUNDLE_FILENAME = "serekScrap";

        public static Plugin instance;

        /// <summary>
        /// Created once when the type initializes and shared by every static and instance method
        /// here.
        /// </summary>
        internal static ManualLogSource mls = BepInEx.Logging.Logger.CreateLogSource(PLUGIN_GUID);

        /// <summary>
        /// Pairs two asset paths inside the bundle with the in-game name and spawn weight for one
        /// scrap item.
        /// </summary>
        private struct ItemDefinition
        {
            public string ItemScriptName;
            public string PrefabName;
            public string DisplayName;
            /// <summary>
            /// Passed unchanged as the spawn weight to Items.RegisterScrap.
            /// </summary>
            public int Rarity;
        }

        /// <summary>
        /// Each entry is registered independently, so a bad path drops only that item. Every weight
        /// is 80 except one entry at 90.
        /// </summary>
        private readonly ItemDefinition[] itemDefinitions = new ItemDefinition[]
        {
            new ItemDefinition { ItemScriptName = "assets/serek/SerekItem.asset", PrefabName = "assets/serek/serekscrap.prefab", DisplayName = "Sereček Ráfeček", Rarity = 80 },
            new ItemDefinition { ItemScriptName = "assets/serek/MalboroItem.asset", PrefabName = "assets/serek/Malboro.prefab", DisplayName = "Cíčka", Rarity = 80 },
            new ItemDefinition { ItemScriptName = "assets/serek/BongItem.asset", PrefabName = "assets/serek/Bong.prefab", DisplayName = "BONG", Rarity = 80 },
            new ItemDefinition { ItemScriptName = "assets/serek/MoneyItem.asset", PrefabName = "assets/serek/Money.prefab", DisplayName = "Židovské peníz", Rarity = 80 },
            new ItemDefinition { ItemScriptName = "assets/serek/MerakItem.asset", PrefabName = "assets/serek/Merak.prefab", DisplayName = "Měřák", Rarity = 80 },
            new ItemDefinition { ItemScriptName = "assets/serek/TwingoItem.asset", PrefabName = "assets/serek/Twingo.prefab", DisplayName = "Twingo", Rarity = 80 },
            new ItemDefinition { ItemScriptName = "assets/serek/SpagetyItem.asset", PrefabName = "assets/serek/Spagety.prefab", DisplayName = "Karel Nudlák", Rarity = 80 },
            new ItemDefinition { ItemScriptName = "assets/serek/PhaetonItem.asset", PrefabName = "assets/serek/phaeton.prefab", DisplayName = "Phaeton", Rarity = 80 },
            new ItemDefinition { ItemScriptName = "assets/serek/MeowlItem.asset", PrefabName = "assets/serek/meowl.prefab", DisplayName = "Meowl", Rarity = 80 },
            new ItemDefinition { ItemScriptName = "assets/serek/PeugeotItem.asset", PrefabName = "assets/serek/Peugeot.prefab", DisplayName = "Pžot", Rarity = 80 },
            new ItemDefinition { ItemScriptName = "assets/serek/T3.asset", PrefabName = "assets/serek/T3.prefab", DisplayName = "T3", Rarity = 90 },
            new ItemDefinition { ItemScriptName = "assets/serek/SkodaItem.asset", PrefabName = "assets/serek/Skoda.prefab", DisplayName = "Škoda WRC", Rarity = 80 },
            new ItemDefinition { ItemScriptName = "assets/serek/KafickoItem.asset", PrefabName = "assets/serek/kaficko.prefab", DisplayName = "Kafíčko", Rarity = 80 },
            new ItemDefinition { ItemScriptName = "assets/serek/MrdnaItem.asset", PrefabName = "assets/serek/mrdna.prefab", DisplayName = "Mrdna S.R.O.", Rarity = 80 },
            new ItemDefinition { ItemScriptName = "assets/serek/YarisItem.asset", PrefabName = "assets/serek/yaris.prefab", DisplayName = "Yaris", Rarity = 80 },
            new ItemDefinition { ItemScriptName = "assets/serek/JobItem.asset", PrefabName = "assets/serek/Job.prefab", DisplayName = "Žádost o práci", Rarity = 80 },
            new ItemDefinition { ItemScriptName = "assets/serek/PipakItem.asset", PrefabName = "assets/serek/Pipak.prefab", DisplayName = "Pípák", Rarity = 80 },
            new ItemDefinition { ItemScriptName = "assets/serek/TrafoItem.asset", PrefabName = "assets/serek/Trafo.prefab", DisplayName = "Trafo", Rarity = 80 },
            new ItemDefinition { ItemScriptName = "assets/serek/BZItem.asset", PrefabName = "assets/serek/BZ.prefab", DisplayName = "BZ", Rarity = 80 },
            new ItemDefinition { ItemScriptName = "assets/serek/JagerItem.asset", PrefabName = "assets/serek/Jager.prefab", DisplayName = "Jager", Rarity = 80 }
        };

        private void Awake()
        {
            instance = this;

            // Resolves the folder of the running DLL, so the bundle must sit beside it whatever
            // the game's working directory is.
            string bundlePath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), ASSET_BUNDLE_FILENAME);

            AssetBundle bundle = AssetBundle.LoadFromFile(bundlePath);

            if (bundle == null)
            {
                // Returning here also skips the Harmony patching below.
                mls.LogError($"[ERROR] Failed to load AssetBundle from path: {bundlePath}. Check that the file exists next to your DLL.");
                return;
            }
            mls.LogInfo("AssetBundle loaded successfully.");

            foreach (var definition in itemDefinitions)
            {
                RegisterCustomScrap(bundle, definition);
            }

            // Patches use the plugin GUID as their Harmony id and are applied after item
            // registration.
            Harmony.CreateAndPatchAll(Assembly.GetExecutingAssembly(), PLUGIN_GUID);

            mls.LogInfo("!!!!!!ALL CUSTOM SCRAP LOADED AND REGISTERED!!!!!!!");
        }

        private void RegisterCustomScrap(AssetBundle bundle, ItemDefinition definition)
        {
            // Looks the asset up by its full path inside the bundle, as given in the definition.
            Item scrapItem = bundle.LoadAsset<Item>(definition.ItemScriptName);
            if (scrapItem == null)
            {
                mls.LogError($"[ERROR] Failed to load Item ScriptableObject: {definition.ItemScriptName}. Skipping registration for this item.");
                return;
            }

            GameObject scrapPrefab = bundle.LoadAsset<GameObject>(definition.PrefabName);
            if (scrapPrefab == null)
            {
                mls.LogError($"[ERROR] Failed to load GameObject Prefab: {definition.PrefabName}. Skipping registration for this item.");
                return;
            }

            // These values override whatever the Item asset already held, so the display name
            // always comes from the table.
            scrapItem.spawnPrefab = scrapPrefab;
            scrapItem.itemName = definition.DisplayName;
            scrapItem.isScrap = true;

            // Runs after the fields above are already assigned. An item rejected here keeps those
            // changes but is never registered.
            if (scrapItem.spawnPrefab.GetComponent<GrabbableObject>() == null)
            {
                mls.LogError($"[ERROR] Prefab for '{definition.DisplayName}' is missing a GrabbableObject component. REQUIRED for scrap.");
                return;
            }

            // Applied to the prefab before it is registered with LethalLib.
            Utilities.FixMixerGroups(scrapItem.spawnPrefab);
            // LevelTypes.All makes the item eligible to spawn on every level type, weighted by the
            // definition's Rarity.
            Items.RegisterScrap(scrapItem, definition.Rarity, LethalLib.Modules.Levels.LevelTypes.All);
            // Registers the prefab so clients can spawn it over the network.
            NetworkPrefabs.RegisterNetworkPrefab(scrapItem.spawnPrefab);

            // The value range is read from the Item asset, which this method never changes.
            mls.LogInfo($"[SUCCESS] Registered item: {scrapItem.itemName} (Worth: {scrapItem.minValue} - {scrapItem.maxValue}, Rarity: {definition.Rarity})");
        }
    }
}
