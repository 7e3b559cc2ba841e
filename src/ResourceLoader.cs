/*
 * Opens the asset bundle embedded in the assembly as the resource Obravan.ChatSounds.soundbundle
 * and serves clips and prefabs from it by path. Init must be called before either loader, since
 * both read the static bundle.
 */
using BepInEx;
using R2API.Utils;
using UnityEngine;
using On.RoR2.Chat;
using RoR2.Networking;
using RoR2;
using RoR2.ConVar;
using System.IO;
using UnityEngine.Networking;
using System.Reflection;


namespace Obravan.ChatSounds
{
    class ResourceLoader
    {
        public static AssetBundle bundle;
        public static Stream stream;

        public static void Init()
        {
            Assembly assembly = Assembly.GetExecutingAssembly();
            Stream stream = assembly.GetManifestResourceStream("Obravan.ChatSounds.soundbundle");
            bundle = AssetBundle.LoadFromStream(stream);
        }

        public static AudioClip tryLoadAudio(string soundName)
        {
            // Names are looked up under Assets/Sounds/, so callers pass the file name with its
            // extension; a missing asset is logged as a failure and returned as null.
            AudioClip sound = bundle.LoadAsset<AudioClip>("Assets/Sounds/" + soundName);

            if (sound != null)
            {
                ChatSounds.Print("Resource loaded: Assets/Sounds/" + soundName);
            }
            else
            {
                ChatSounds.Print("Failed to load resource: Assets/Sounds/" + soundName);
            }
            return sound;
        }

        public static GameObject tryLoadPrefab(string prefabName)
        {
            // Follows the same pattern as tryLoadAudio, but under Assets/Prefabs/, logging the
            // outcome and returning null when nothing is found.
            GameObject prefab = bundle.LoadAsset<GameObject>("Assets/Prefabs/" + prefabName);

            if (prefab != null)
            {
                ChatSounds.Print("Resource loaded: Assets/Prefabs/" + prefabName);
            }
            else
            {
                ChatSounds.Print("Failed to load resource: Assets/Prefabs/" + prefabName);
            }
            return prefab;
        }
    }
}
