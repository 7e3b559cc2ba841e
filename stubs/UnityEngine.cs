// Stand-in for the Unity engine: only what the plugin calls, plus a frame step for the host and
// the tests. Nothing is heard: the audio output prints what would play.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using NVorbis;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        bool destroyed;

        // As in the engine, a destroyed object counts as missing.
        public static implicit operator bool(Object target)
        {
            return !ReferenceEquals(target, null) && !target.destroyed;
        }

        // The clone gets fresh components of the template's types.
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            // Unlike Unity, which copies the template's field values and child objects, the
            // clone's components keep their default fields and the clone has no children.
            GameObject clone = new GameObject(original.name + "(Clone)");
            clone.transform.position = position;
            foreach (Component component in original.GetComponents<Component>())
            {
                clone.AddComponent(component.GetType());
            }
            return clone;
        }

        public static void DontDestroyOnLoad(Object target)
        {
            // There are no scene loads here, so every object survives already.
        }

        /// <summary>
        /// Unlike Unity, a component passed here throws on the cast after being flagged instead of
        /// being removed alone, and child objects stay live and parented, where Unity destroys them
        /// with the parent.
        /// </summary>
        public static void DestroyImmediate(Object target)
        {
            target.destroyed = true;
            GameObject gameObject = (GameObject)target;
            gameObject.transform.parent = null;
            Engine.live.Remove(gameObject);
            Console.WriteLine("[engine] {0:0.00} s: destroyed {1}", Time.time, target.name);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
    }

    public class MonoBehaviour : Component
    {
    }

    public class GameObject : Object
    {
        readonly List<Component> components = new List<Component>();
        public readonly Transform transform;

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            Engine.live.Add(this);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        // As the engine does, Awake runs as soon as the component is added.
        internal Component AddComponent(Type type)
        {
            Component component = (Component)Activator.CreateInstance(type, true);
            component.gameObject = this;
            components.Add(component);
            Engine.Call(component, "Awake");
            return component;
        }

        public T GetComponent<T>() where T : Component
        {
            // The Transform is not in this list, so asking for it gives null here, unlike Unity.
            return components.OfType<T>().FirstOrDefault();
        }

        public T[] GetComponents<T>() where T : Component
        {
            return components.OfType<T>().ToArray();
        }
    }

    public class Transform : Component
    {
        readonly List<Transform> children = new List<Transform>();
        Transform parentTransform;
        public Vector3 position;

        public Transform parent
        {
            get { return parentTransform; }
            set
            {
                if (parentTransform != null)
                {
                    parentTransform.children.Remove(this);
                }
                parentTransform = value;
                if (value != null)
                {
                    value.children.Add(this);
                }
            }
        }

        public int childCount
        {
            get { return children.Count; }
        }

        public Transform GetChild(int index)
        {
            return children[index];
        }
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

        public override string ToString()
        {
            return string.Format("({0:0.0}, {1:0.0}, {2:0.0})", x, y, z);
        }
    }

    public struct Quaternion
    {
        public static readonly Quaternion identity = new Quaternion();
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
    }

    public static class Mathf
    {
        public static float Log10(float f)
        {
            return (float)Math.Log10(f);
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }
    }

    /// <summary>
    /// The frame loop that the engine runs on its own; here the host steps it.
    /// </summary>
    public static class Engine
    {
        internal static readonly List<GameObject> live = new List<GameObject>();

        public static void RunFrame(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            AudioSettings.dspTime += deltaTime;
            // An Update may destroy its object, so the loop walks a copy.
            foreach (GameObject gameObject in live.ToArray())
            {
                foreach (Component component in gameObject.GetComponents<Component>())
                {
                    if (gameObject)
                    {
                        Call(component, "Update");
                    }
                }
            }
        }

        internal static void Call(Component component, string message)
        {
            MethodInfo method = component.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (method != null)
            {
                method.Invoke(component, null);
            }
        }
    }

    public static class AudioSettings
    {
        public static double dspTime { get; internal set; }
    }

    public class AudioClip : Object
    {
        public float length { get; internal set; }
    }

    public class AudioSource : Component
    {
        public float spatialBlend;
        public float maxDistance;
        public AudioClip clip;
        /// <summary>
        /// Unity leaves this null by default; here every source starts on the one shared Master
        /// group.
        /// </summary>
        public Audio.AudioMixerGroup outputAudioMixerGroup = Audio.AudioMixerGroup.master;
        public double scheduledTime { get; private set; }

        public void PlayScheduled(double time)
        {
            scheduledTime = time;
            Transform parent = gameObject.transform.parent;
            Console.WriteLine("[audio] '{0}' at {1:0.000} s on the DSP clock, from {2} at {3} under {4}",
                clip.name, time, gameObject.name, gameObject.transform.position, parent != null ? parent.gameObject.name : "nothing");
        }
    }

    /// <summary>
    /// A zip archive whose entry paths are the asset paths; it holds clips only.
    /// </summary>
    public class AssetBundle : Object
    {
        ZipArchive archive;

        public static AssetBundle LoadFromStream(Stream stream)
        {
            return new AssetBundle { archive = new ZipArchive(stream) };
        }

        public T LoadAsset<T>(string name) where T : Object
        {
            ZipArchiveEntry entry = archive.GetEntry(name);
            if (entry == null || typeof(T) != typeof(AudioClip))
            {
                return null;
            }
            // The decoder seeks to the end for the length, which a zip entry's stream can't do.
            MemoryStream data = new MemoryStream();
            using (Stream stream = entry.Open())
            {
                stream.CopyTo(data);
            }
            data.Position = 0;
            using (VorbisReader reader = new VorbisReader(data, true))
            {
                return (T)(Object)new AudioClip { name = Path.GetFileNameWithoutExtension(name), length = (float)reader.TotalTime.TotalSeconds };
            }
        }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixerGroup : Object
    {
        // The engine's one default group, which every source plays through here.
        internal static readonly AudioMixerGroup master = new AudioMixerGroup { name = "Master", audioMixer = new AudioMixer() };
        public AudioMixer audioMixer { get; private set; }
    }

    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> parameters = new Dictionary<string, float>();

        /// <summary>
        /// Any name is stored and true returned here, whereas Unity returns false for a parameter
        /// the mixer does not expose.
        /// </summary>
        public bool SetFloat(string name, float value)
        {
            parameters[name] = value;
            Console.WriteLine("[audio] mixer {0} = {1:0.00} dB", name, value);
            return true;
        }

        public bool GetFloat(string name, out float value)
        {
            return parameters.TryGetValue(name, out value);
        }
    }
}

namespace UnityEngine.Networking
{
    // The plugin names this namespace in a using line and takes nothing from it.
    class NamespaceMarker
    {
    }
}
