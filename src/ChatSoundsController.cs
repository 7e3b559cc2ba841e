/*
 * Runs on each sound player clone to keep its mixer volume in step with ChatSounds.dbVolume and to
 * destroy the clone when its countdown ends. The countdown starts only after ChatSounds sets
 * removeAfterSeconds and active.
 */
using BepInEx;
using R2API.Utils;
using UnityEngine;
using On.RoR2.Chat;
using RoR2.Networking;
using RoR2;
using RoR2.ConVar;
using System;
using UnityEngine.Networking;

namespace Obravan.ChatSounds
{
    class ChatSoundsController : MonoBehaviour
    {
        public float removeAfterSeconds = 0;
        public bool active = false;
        public float storedDB = 0;
        public void Update()
        {

            if (ChatSounds.dbVolume != storedDB)
            {
                storedDB = ChatSounds.dbVolume;
                this.gameObject.GetComponents<AudioSource>().ForEachTry(delegate (AudioSource source)
                {
                    source.outputAudioMixerGroup.audioMixer.SetFloat("sfx_volume", storedDB);
                }, null);
            }

            if (this.active)
            {
                removeAfterSeconds = removeAfterSeconds - Time.deltaTime;
                // Rounding means the object goes once under about half a second remains: 0.6
                // rounds to 1 and survives, 0.4 rounds to 0.
                int time = (int)Math.Round(removeAfterSeconds);
                if (time < 1)
                {
                    UnityEngine.Object.DestroyImmediate(gameObject);
                }

            }
        }

    }
}
