// Stand-in for the game's generated hooks: each hook gets the next one as orig, and the last
// orig is the game's own method.
using System.Collections.Generic;
using RoR2.ConVar;

namespace On.RoR2.Chat
{
    /// <summary>
    /// Unity's Object also overloads == and !=, so there a destroyed object equals null; in this
    /// stub only this conversion treats a destroyed object as missing, and == and != still compare
    /// references.
    /// </summary>
    public static class UserChatMessage
    {
        public delegate string orig_ConstructChatString(global::RoR2.Chat.UserChatMessage self);
        public delegate string hook_ConstructChatString(orig_ConstructChatString orig, global::RoR2.Chat.UserChatMessage self);

        static readonly List<hook_ConstructChatString> hooks = new List<hook_ConstructChatString>();

        public static event hook_ConstructChatString ConstructChatString
        {
            add { hooks.Add(value); }
            remove { hooks.Remove(value); }
        }

        // The hook added last runs first.
        internal static string Run(global::RoR2.Chat.UserChatMessage self, orig_ConstructChatString game)
        {
            orig_ConstructChatString next = game;
            foreach (hook_ConstructChatString hook in hooks)
            {
                orig_ConstructChatString inner = next;
                next = message => hook(inner, message);
            }
            return next(self);
        }
    }
}

namespace On.RoR2.AudioManager
{
    public static class VolumeConVar
    {
        public delegate void orig_SetString(BaseConVar self, string newValue);
        public delegate void hook_SetString(orig_SetString orig, BaseConVar self, string newValue);

        static readonly List<hook_SetString> hooks = new List<hook_SetString>();

        public static event hook_SetString SetString
        {
            add { hooks.Add(value); }
            remove { hooks.Remove(value); }
        }

        // The hook added last runs first.
        internal static void Run(BaseConVar self, string newValue, orig_SetString game)
        {
            orig_SetString next = game;
            foreach (hook_SetString hook in hooks)
            {
                orig_SetString inner = next;
                next = (conVar, value) => hook(inner, conVar, value);
            }
            next(self, newValue);
        }
    }
}
