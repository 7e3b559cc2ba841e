/*
 * Plays sound clips in the world when a chat message names them. The constructor tries to load
 * each name listed in SoundList from the embedded bundle and builds a persistent player template.
 * Awake hooks chat-string construction: each message from a player with a body is scanned for clip
 * names, and the matching clips are queued on a clone of that template attached to the sender. A
 * second hook turns the master and SFX volume settings into dbVolume, which each
 * ChatSoundsController reads every frame.
 */
using BepInEx;
using System.Collections.Generic;
using R2API.Utils;
using UnityEngine;
using On.RoR2.Chat;
using RoR2.Networking;
using RoR2;
using RoR2.ConVar;
using System.Text.RegularExpressions;
using System;
using System.Linq;
using UnityEngine.Networking;

using On.RoR2.AudioManager;

namespace Obravan.ChatSounds
{
    [BepInDependency("com.bepis.r2api")]
    [BepInDependency("com.x753.AudioEngineFix")]
    [R2APISubmoduleDependency(new string[]
    {
        "NetworkingAPI",
        "LoadoutAPI",
        "SurvivorAPI",
        "LanguageAPI",
        "PrefabAPI",
        "BuffAPI",
        "EffectAPI"
     })]
    [BepInPlugin("com.obravan.chatsounds", "ChatSounds", "1.0.1")]
    public class ChatSounds : BaseUnityPlugin
    {
        // Template cloned for each message that plays sounds; it carries a ChatSoundsController,
        // but its own active flag stays false, so the template itself is never timed out.
        public static GameObject audioPlayerPrefab;
        // Holds only clips that loaded; their names are what chat text is matched against.
        public static List<AudioClip> sounds = new List<AudioClip>();
        public ChatSounds()
        {

            // Must run first, because tryLoadAudio reads the bundle that Init opens.
            ResourceLoader.Init();

            audioPlayerPrefab = new GameObject("ChatSoundPlayer");
            audioPlayerPrefab.AddComponent<ChatSoundsController>();
            // Keeps the template alive across scene loads so later clones still have a source.
            UnityEngine.Object.DontDestroyOnLoad(audioPlayerPrefab);


            SoundList.sounds.ForEach(delegate (string soundString) {
                // SoundList entries carry no extension, so ".ogg" is appended to form the asset
                // path; a null result means the clip was missing, and it is left out of the list.
                AudioClip sound = ResourceLoader.tryLoadAudio(soundString + ".ogg");
                if (sound != null)
                {
                    sounds.Add(sound);
                }
            });
        }


        // Last values seen for the master and SFX volume settings, on a 0 to 100 scale, combined
        // into dbVolume by the settings hook.
        public static float _volumeMaster = 100f;
        public static float _volumeSFX = 100f;
        public static float dbVolume = 0;

        public void Awake()
        {

            // Runs for every chat line built for display and always returns the original string,
            // so sounds are only a side effect; messages with no sender, no NetworkUser or no
            // current body play nothing.
            On.RoR2.Chat.UserChatMessage.ConstructChatString += (On.RoR2.Chat.UserChatMessage.orig_ConstructChatString orig, RoR2.Chat.UserChatMessage self) =>
            {
                if (self.sender)
                {
                    NetworkUser networkUser = self.sender.GetComponent<NetworkUser>();
                    if (networkUser != null && self.text != null && self.sender != null)
                    {
                        if (networkUser.GetCurrentBody() != null)
                        {
                            List<AudioClip> messageSounds = new List<AudioClip>();


                            // Joins every clip name with "|" into one alternation, so clips "a"
                            // and "b" give "a|b".
                            var regexString = "";
                            Boolean firstSound = true;
                            foreach (AudioClip sound in sounds)
                            {


                                if (firstSound)
                                {
                                    regexString += sound.name;
                                    firstSound = false;
                                }
                                else
                                {
                                    regexString += "|" + sound.name;
                                }
                            }

                            var matches = Regex.Matches(self.text, regexString);
                            if (matches.Count > 0)
                            {

                                // Matches come back in the order they appear in the text, and
                                // repeats count, so "a b a" queues a, b, a; each match is mapped
                                // back to the first clip whose name equals it.
                                foreach (Match match in matches)
                                {
                                    AudioClip sound = sounds.First(clip => clip.name == match.Value);
                                    if (sound != null)
                                    {
                                        messageSounds.Add(sound);
                                    }
                                }
                            }
                            if (messageSounds.Count > 0)
                            {


                                // The clone spawns 0.4 units above the sender's body and is
                                // parented to it so the sound follows the speaker; full spatial
                                // blend makes each source positional.
                                GameObject audioPlayer = UnityEngine.Object.Instantiate(audioPlayerPrefab, networkUser.GetCurrentBody().gameObject.transform.position + new Vector3(0, 0.4f, 0), Quaternion.identity);
                                audioPlayer.transform.parent = networkUser.GetCurrentBody().gameObject.transform;
                                float currentQueueSeconds = 0;
                                messageSounds.ForEach(delegate (AudioClip sound) {
                                    AudioSource audioSource = audioPlayer.AddComponent<AudioSource>();
                                    audioSource.spatialBlend = 1;
                                    audioSource.maxDistance = 5000;
                                    audioSource.clip = sound;

                                    // Each clip starts after the previous ones plus a 0.4 second
                                    // gap: clips of 2 s and 1 s start at 0 and 2.4 s, leaving the
                                    // queue at 3.8 s.
                                    audioSource.PlayScheduled(AudioSettings.dspTime + currentQueueSeconds);
                                    currentQueueSeconds += sound.length + 0.4f;

                                });

                                ChatSoundsController chatScript = audioPlayer.GetComponent<ChatSoundsController>();
                                // The player lives 5 seconds past the whole queue, 8.8 s in that
                                // example, before the controller destroys it.
                                chatScript.removeAfterSeconds = (currentQueueSeconds + 5f);
                                chatScript.active = true;

                            }
                        }
                    }

                }

                return orig(self);
            };

            On.RoR2.AudioManager.VolumeConVar.SetString += (On.RoR2.AudioManager.VolumeConVar.orig_SetString orig, BaseConVar self, string newValue)=> {
                // The original setter runs first so the game's own setting changes; newValue must
                // then parse as a float.
                orig(self, newValue);
                
                if(self.name == "volume_master")
                {
                    _volumeMaster = float.Parse(newValue);
                }else if(self.name == "volume_sfx")
                {
                    _volumeSFX = float.Parse(newValue);
                }

                // Converts the product of the two percentages to decibels, offset by -40: 100 and
                // 100 give log10(100)*20-40 = 0 dB, and master 50 with SFX 100 gives about -6 dB.
                // A zero setting would make log10 return negative infinity, so the result is
                // pinned to -80.
                dbVolume = (Mathf.Log10(_volumeSFX * _volumeMaster / 100) * 20) - 40;
                if (_volumeSFX == 0 || _volumeMaster == 0)
                {
                    dbVolume = -80;
                }

            };
            
        }

        public static void Print(object content)
        {
            Debug.Log("[Chat Sounds] " + content.ToString());
        }

    }
}
