// Stand-in for UnityEngine: objects, components, coroutines run a frame at a time, and the plain-text asset bundle.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;

        /// <summary>
        /// Components become shallow MemberwiseClones that keep the original's name and still
        /// reference the original's other components, and no Awake runs. Unity copies the
        /// hierarchy, remaps those references, appends "(Clone)" and calls Awake.
        /// </summary>
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            GameObject clone = new GameObject(original.name);
            clone.transform.position = position;
            foreach (Component component in original.components)
            {
                Component copy = (Component)((Object)component).MemberwiseClone();
                copy.gameObject = clone;
                clone.components.Add(copy);
            }
            return clone;
        }

        /// <summary>
        /// Does nothing here, whereas Unity destroys the object after t seconds.
        /// </summary>
        public static void Destroy(Object obj, float t)
        {
        }
    }

    public class ScriptableObject : Object
    {
    }

    public class GameObject : Object
    {
        public Transform transform = new Transform();
        public List<Component> components = new List<Component>();

        public GameObject()
        {
        }

        public GameObject(string name)
        {
            this.name = name;
        }

        public Component AddComponent(Type componentType)
        {
            Component component = (Component)Activator.CreateInstance(componentType);
            component.gameObject = this;
            components.Add(component);
            componentType.GetMethod("Awake", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(component, null);
            return component;
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }
    }

    public class Component : Object
    {
        public GameObject gameObject;

        public Transform transform
        {
            get { return gameObject.transform; }
        }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }
    }

    public class Behaviour : Component
    {
    }

    public class Coroutine
    {
        public IEnumerator routine;
    }

    public class MonoBehaviour : Behaviour
    {
        private static List<Coroutine> running = new List<Coroutine>();

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            Coroutine coroutine = new Coroutine { routine = routine };
            running.Add(coroutine);
            if (!routine.MoveNext())
            {
                running.Remove(coroutine);
            }
            return coroutine;
        }

        public void StopCoroutine(Coroutine routine)
        {
            running.Remove(routine);
        }

        /// <summary>
        /// Moves every running routine one step per call whatever it yielded, so a WaitForSeconds
        /// is not waited out as Unity would wait it out. Callers step it once per frame.
        /// </summary>
        public static void AdvanceCoroutines()
        {
            foreach (Coroutine coroutine in running.ToArray())
            {
                if (running.Contains(coroutine) && !coroutine.routine.MoveNext())
                {
                    running.Remove(coroutine);
                }
            }
        }
    }

    public class Transform
    {
        public Vector3 position;
        public Vector3 forward = new Vector3(0f, 0f, 1f);
        public Vector3 up = new Vector3(0f, 1f, 0f);
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 operator +(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        }

        public static Vector3 operator *(Vector3 a, float d)
        {
            return new Vector3(a.x * d, a.y * d, a.z * d);
        }
    }

    public struct Quaternion
    {
        public static Quaternion identity;
    }

    public static class Mathf
    {
        public static float Clamp(float value, float min, float max)
        {
            return Math.Clamp(value, min, max);
        }

        public static float Max(float a, float b)
        {
            return Math.Max(a, b);
        }
    }

    public static class Random
    {
        public static int Range(int minInclusive, int maxExclusive)
        {
            return System.Random.Shared.Next(minInclusive, maxExclusive);
        }
    }

    public static class Time
    {
        public static float deltaTime;
    }

    public static class Debug
    {
        public static void LogError(object message)
        {
            Console.WriteLine(message);
        }
    }

    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header)
        {
        }
    }

    public class AudioClip : Object
    {
    }

    public class AudioSource : Behaviour
    {
        public AudioClip lastPlayed;

        public void PlayOneShot(AudioClip clip)
        {
            lastPlayed = clip;
        }
    }

    public class Animator : Behaviour
    {
        public void SetBool(string name, bool value)
        {
        }
    }

    public class Camera : Behaviour
    {
    }

    public class AssetBundle : Object
    {
        private string[] lines;

        public static AssetBundle LoadFromFile(string path)
        {
            if (!File.Exists(path))
            {
                Debug.LogError($"Unable to open archive file: {path}");
                return null;
            }
            return new AssetBundle { lines = File.ReadAllLines(path) };
        }

        public T LoadAsset<T>(string name) where T : Object
        {
            return LoadAsset(name) as T;
        }

        /// <summary>
        /// Unlike Unity's binary bundles, an asset here is a text line, and lines starting with '#'
        /// are skipped. Each line holds a name, comma-separated type names, then field=value pairs.
        /// Component types become a new GameObject, and Object-typed fields load the named asset
        /// again.
        /// </summary>
        private Object LoadAsset(string name)
        {
            string[] parts = lines.Where(line => !line.StartsWith("#")).Select(line => line.Split(' ')).FirstOrDefault(asset => asset[0].Equals(name, StringComparison.OrdinalIgnoreCase));
            if (parts == null)
            {
                return null;
            }
            Type[] types = parts[1].Split(',').Select(typeName => AppDomain.CurrentDomain.GetAssemblies().Select(assembly => assembly.GetType(typeName)).First(type => type != null)).ToArray();
            bool isPrefab = typeof(Component).IsAssignableFrom(types[0]);
            GameObject prefab = new GameObject();
            Object loaded = isPrefab ? prefab : (Object)Activator.CreateInstance(types[0]);
            loaded.name = Path.GetFileNameWithoutExtension(parts[0]);
            Object[] targets = isPrefab ? types.Select(prefab.AddComponent).ToArray() : new[] { loaded };
            foreach (string[] setting in parts.Skip(2).Select(field => field.Split('=')))
            {
                foreach (Object target in targets)
                {
                    FieldInfo field = target.GetType().GetField(setting[0], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                    field?.SetValue(target, typeof(Object).IsAssignableFrom(field.FieldType) ? LoadAsset(setting[1]) : Convert.ChangeType(setting[1], field.FieldType));
                }
            }
            return loaded;
        }
    }
}
