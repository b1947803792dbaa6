/*
 * Persists the vibration and audio toggles in saved data and applies them to the vibration and
 * audio systems. On awake, the stored values are pushed to both systems. Each setter applies the
 * change at once, then saves.
 */
using UnityEngine;
using OHM.UnityToolkit;
using OHM.UnityToolkit.Vibration;

// This class can be used to persist app settings accross Play Sessions
public class AppSettings : UniqueInstance<AppSettings>
{
    [SerializeField]
    public SavedDataController savedDataController;
    [SerializeField]
    OHM.UnityToolkit.AudioManager audioManager;

    protected override void AwakeInstance()
    {
        VibrationManager.Enabled = VibrationsEnabled;

        audioManager.SetSFXEnabled(AudioEnabled);
        audioManager.SetMusicEnabled(AudioEnabled);
    }

    public bool VibrationsEnabled {
        get
        {
            return savedDataController.SavedData.vibrationEnabled;
        }
        set
        {
            VibrationManager.Enabled = value;
            savedDataController.SavedData.vibrationEnabled = value;
            savedDataController.SaveData();
        }
    }

    /// <summary>
    /// One flag drives both the sound effects and the music.
    /// </summary>
    public bool AudioEnabled
    {
        get
        {
            return savedDataController.SavedData.audioEnabled;
        }
        set
        {
            audioManager.SetSFXEnabled(value);
            audioManager.SetMusicEnabled(value);
            savedDataController.SavedData.audioEnabled = value;
            savedDataController.SaveData();
        }
    }
}
