// Stand-in for the maker's toolkit (OHM.UnityToolkit.AudioManager): switches for sound effects and music.
using UnityEngine;

namespace OHM.UnityToolkit
{
    public class AudioManager : MonoBehaviour
    {
        /// <summary>
        /// FX play their sound only while this is on.
        /// </summary>
        public static bool SFXEnabled { get; private set; } = true;
        public static bool MusicEnabled { get; private set; } = true;

        public void SetSFXEnabled(bool enabled)
        {
            SFXEnabled = enabled;
        }

        public void SetMusicEnabled(bool enabled)
        {
            MusicEnabled = enabled;
        }
    }
}
