// Tests of the plugin: load, chat sounds, volume and cleanup. The plugin's state is
// static, so all tests share one plugin and run one after another.
using System;
using System.IO;
using System.Linq;
using RoR2;
using RoR2.AudioManager;
using UnityEngine;
using Xunit;

namespace Obravan.ChatSounds.Tests
{
    /// <summary>
    /// xUnit builds one instance of this fixture for the whole test class, so the plugin loads once
    /// and its console output is kept for the load test.
    /// </summary>
    public class LoadedPlugin
    {
        public const string Absent = "no such sound";
        public readonly string log;

        // Loads the plugin as the mod loader does, with one entry that the bundle lacks.
        public LoadedPlugin()
        {
            TextWriter stdout = Console.Out;
            StringWriter captured = new StringWriter();
            Console.SetOut(captured);
            // Inserted at index 1 so the missing entry sits between real ones; it is removed again
            // after loading, so the later comparison with the list proves the plugin skipped it
            // rather than keeping a null.
            SoundList.sounds.Insert(1, Absent);
            new GameObject("BepInEx_Manager").AddComponent<ChatSounds>();
            SoundList.sounds.Remove(Absent);
            Console.SetOut(stdout);
            log = captured.ToString();
        }
    }

    public class ChatSoundsTests : IClassFixture<LoadedPlugin>
    {
        readonly LoadedPlugin plugin;

        public ChatSoundsTests(LoadedPlugin plugin)
        {
            this.plugin = plugin;
        }

        static GameObject Player(bool withBody)
        {
            GameObject player = new GameObject("Player");
            player.AddComponent<NetworkUser>();
            if (withBody)
            {
                player.AddComponent<CharacterBody>();
            }
            return player;
        }

        static string Say(GameObject player, string text)
        {
            return new RoR2.Chat.UserChatMessage { sender = player, text = text }.ConstructChatString();
        }

        /// <summary>
        /// Frames run at 1/60 s; rounding keeps float error from dropping a frame, so 7.2 s gives
        /// 432 frames.
        /// </summary>
        static void RunFor(float seconds)
        {
            for (int frame = 0; frame < Math.Round(seconds * 60); frame++)
            {
                Engine.RunFrame(1f / 60);
            }
        }

        [Fact]
        public void LoadGivesAOneSecondClipPerListedSoundAndSkipsAnAbsentOne()
        {
            Assert.Equal(SoundList.sounds, ChatSounds.sounds.Select(clip => clip.name));
            // Compared to two decimal places, since each clip's length comes from decoding its
            // data.
            Assert.All(ChatSounds.sounds, clip => Assert.Equal(1f, clip.length, 2));
            Assert.Contains("Resource loaded: Assets/Sounds/big meaty claws .ogg", plugin.log);
            Assert.Contains("Failed to load resource: Assets/Sounds/" + LoadedPlugin.Absent + ".ogg", plugin.log);
            Assert.NotNull(ChatSounds.audioPlayerPrefab.GetComponent<ChatSoundsController>());
        }

        [Fact]
        public void ChatLineQueuesItsClipsInOrderUnderTheSpeakersBody()
        {
            GameObject player = Player(true);
            double start = AudioSettings.dspTime;

            // The chat text comes back unchanged, so the plugin's hook passes the game's string
            // through.
            Assert.Equal("Player: ahoy, oh shit im sorry", Say(player, "ahoy, oh shit im sorry"));

            // One child object holds the whole line, with one AudioSource per matched clip in
            // order.
            Assert.Equal(1, player.transform.childCount);
            AudioSource[] sources = player.transform.GetChild(0).gameObject.GetComponents<AudioSource>();
            Assert.Equal(new[] { "ahoy", "oh shit im sorry" }, sources.Select(source => source.clip.name));
            Assert.Equal(start, sources[0].scheduledTime, 3);
            // The second clip waits for the first clip's 1 s plus a 0.4 s gap.
            Assert.Equal(start + 1.4, sources[1].scheduledTime, 3);
            // Destroying the player takes it out of the frame loop, so it does not act in later
            // tests.
            UnityEngine.Object.DestroyImmediate(player);
        }

        [Fact]
        public void LineWithoutPhraseOrSenderWithoutBodyQueuesNothing()
        {
            GameObject player = Player(true);
            // Without a CharacterBody, GetCurrentBody gives null, so there is no body to put a
            // sound player under.
            GameObject spectator = Player(false);

            Assert.Equal("Player: hello there", Say(player, "hello there"));
            Say(spectator, "ahoy");

            Assert.Equal(0, player.transform.childCount);
            Assert.Equal(0, spectator.transform.childCount);
            UnityEngine.Object.DestroyImmediate(player);
            UnityEngine.Object.DestroyImmediate(spectator);
        }

        [Fact]
        public void SoundPlayerIsRemovedOnceItsQueuePlusFiveSecondsRunsOut()
        {
            GameObject player = Player(true);
            // Two one-second clips: 1 + 0.4 + 1 + 0.4 s of queue, then 5 s.
            Say(player, "ahoy oof");

            // The queue is 2.8 s, plus 5 s, which makes 7.8 s; at 7.2 s the player is still there,
            // and after 0.6 s more it is gone.
            RunFor(7.8f - 0.6f);
            Assert.Equal(1, player.transform.childCount);
            RunFor(0.6f);
            Assert.Equal(0, player.transform.childCount);
            UnityEngine.Object.DestroyImmediate(player);
        }

        [Fact]
        public void VolumeSettingsReachTheSoundPlayersMixer()
        {
            GameObject player = Player(true);
            Say(player, "ahoy");
            AudioSource source = player.transform.GetChild(0).gameObject.GetComponent<AudioSource>();
            VolumeConVar master = new VolumeConVar("volume_master");
            VolumeConVar sfx = new VolumeConVar("volume_sfx");
            float pushed;

            master.SetString("50");
            // With sfx at 100 and master at 50, the factor is 0.5, and 20 × log10(0.5) ≈ -6.02 dB.
            Assert.Equal(-6.02f, ChatSounds.dbVolume, 2);
            // The value reaches the mixer only after a frame runs, not during SetString.
            RunFor(1f / 60);
            Assert.True(source.outputAudioMixerGroup.audioMixer.GetFloat("sfx_volume", out pushed));
            Assert.Equal(-6.02f, pushed, 2);

            sfx.SetString("0");
            // A zero volume gives the -80 dB floor, since log10(0) has no finite value.
            Assert.Equal(-80f, ChatSounds.dbVolume);
            new VolumeConVar("volume_music").SetString("100");
            // A setting with another name leaves the volume as it was.
            Assert.Equal(-80f, ChatSounds.dbVolume);

            // The plugin's state is static and shared, so both settings go back to 100 before
            // other tests run.
            master.SetString("100");
            sfx.SetString("100");
            UnityEngine.Object.DestroyImmediate(player);
        }
    }
}
