// The host's stand-in: loads the plugin as the mod loader does, then plays the game's part. Each
// line of standard input is a chat line from one player, or a volume setting as typed in the
// game's console; the game runs on for one second after each line.
using System;
using RoR2;
using RoR2.AudioManager;
using UnityEngine;

namespace Obravan.ChatSounds.Example
{
    static class Program
    {
        const float FrameSeconds = 1f / 60;

        static void Main()
        {
            // The constructor runs, then Awake.
            new GameObject("BepInEx_Manager").AddComponent<ChatSounds>();

            GameObject player = new GameObject("Player");
            player.AddComponent<NetworkUser>();
            player.AddComponent<CharacterBody>();
            VolumeConVar[] settings = { new VolumeConVar("volume_master"), new VolumeConVar("volume_sfx") };

            string line;
            while ((line = Console.ReadLine()) != null)
            {
                string[] words = line.Split(' ');
                VolumeConVar setting = Array.Find(settings, conVar => conVar.name == words[0]);
                if (setting != null && words.Length == 2)
                {
                    setting.SetString(words[1]);
                }
                else
                {
                    Console.WriteLine(new RoR2.Chat.UserChatMessage { sender = player, text = line }.ConstructChatString());
                }
                for (int frame = 0; frame < 60; frame++)
                {
                    Engine.RunFrame(FrameSeconds);
                }
            }
            // The sound players sit under the player's body until they remove themselves.
            while (player.transform.childCount > 0)
            {
                Engine.RunFrame(FrameSeconds);
            }
        }
    }
}
