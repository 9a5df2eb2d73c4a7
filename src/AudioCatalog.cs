using UnityEngine;

namespace ObeliskialContentCompat
{
    // The audio catalog behind CardImporter.GetAudio: the game's loaded clips by name.
    internal static class AudioCatalog
    {
        // Null when the name is empty or no such clip is loaded.
        internal static AudioClip Get(string name)
        {
            return Plugin.Named(Resources.FindObjectsOfTypeAll<AudioClip>(), name);
        }
    }
}
