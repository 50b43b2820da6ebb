// Stand-in for BepInEx: the plugin attributes, BaseUnityPlugin and a log source that writes to the console.
using System;

namespace BepInEx
{
    public class BepInPlugin : Attribute
    {
        /// <summary>
        /// The arguments are dropped here, whereas BepInEx's attribute keeps them as GUID, Name and
        /// Version.
        /// </summary>
        public BepInPlugin(string guid, string name, string version)
        {
        }
    }

    public class BepInDependency : Attribute
    {
        public BepInDependency(string guid)
        {
        }
    }

    public class BaseUnityPlugin : UnityEngine.MonoBehaviour
    {
    }
}

namespace BepInEx.Logging
{
    public static class Logger
    {
        public static ManualLogSource CreateLogSource(string sourceName)
        {
            return new ManualLogSource { sourceName = sourceName };
        }
    }

    public class ManualLogSource
    {
        public string sourceName;

        public void LogInfo(object data)
        {
            Console.WriteLine($"[Info   :{sourceName}] {data}");
        }

        public void LogError(object data)
        {
            Console.WriteLine($"[Error  :{sourceName}] {data}");
        }
    }
}
