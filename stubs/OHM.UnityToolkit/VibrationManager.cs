// Stand-in for the maker's toolkit (OHM.UnityToolkit.Vibration): the device's vibrator, here a log line.
using UnityEngine;

namespace OHM.UnityToolkit.Vibration
{
    public static class VibrationManager
    {
        public enum VibrationType
        {
            SelectionChange
        }

        public static bool Enabled { get; set; } = true;

        public static void Vibrate(VibrationType type)
        {
            if (Enabled)
            {
                Debug.Log("Vibrate " + type);
            }
        }
    }
}
