// Stand-in for the game's assembly: the player, the chat line and the volume settings.
using UnityEngine;
using RoR2.ConVar;

namespace RoR2
{
    public class NetworkUser : MonoBehaviour
    {
        // The player's body is the one on the same object, where there is one.
        public CharacterBody GetCurrentBody()
        {
            return gameObject.GetComponent<CharacterBody>();
        }
    }

    public class CharacterBody : MonoBehaviour
    {
    }
}

namespace RoR2.Networking
{
    // The plugin names this namespace in a using line and takes nothing from it.
    class NamespaceMarker
    {
    }
}

namespace RoR2.Chat
{
    public class UserChatMessage
    {
        public GameObject sender;
        public string text;

        public string ConstructChatString()
        {
            return On.RoR2.Chat.UserChatMessage.Run(this, self => self.sender.name + ": " + self.text);
        }
    }
}

namespace RoR2.ConVar
{
    public abstract class BaseConVar
    {
        public string name;
    }
}

namespace RoR2.AudioManager
{
    public class VolumeConVar : BaseConVar
    {
        string value;

        public VolumeConVar(string name)
        {
            this.name = name;
        }

        public void SetString(string newValue)
        {
            On.RoR2.AudioManager.VolumeConVar.Run(this, newValue, (self, kept) => ((VolumeConVar)self).value = kept);
        }
    }
}
