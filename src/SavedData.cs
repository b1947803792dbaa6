/*
 * Serializable player save record holding achievements, chosen skins, the play-day streak,
 * tutorial flags, inventory, purchased skins, challenge progress, the last level seed and sound
 * and vibration toggles. The list and inventory fields start non-null.
 */
using System.Collections.Generic;
using UnityEngine;
using OHM.UnityToolkit.Achievements;

[System.Serializable]
public class SavedData
{
    [SerializeField]
    public AchievementsData achievements;
    [SerializeField]
    public string canonSkin;
    [SerializeField]
    public string ambianceSkin;
    [SerializeField]
    public ConsecutiveDaysOfPlayData consecutiveDays;
    [SerializeField]
    public bool fireModeTutoSeen;
    [SerializeField]
    public bool machineGunTutoSeen;
    [SerializeField]
    public SavedDataInventory inventory = new SavedDataInventory();
    public List<string> purchasedSkins = new List<string>();
    [SerializeField]
    public List<string> completedChallenges = new List<string>();
    [SerializeField]
    public List<string> seenChallengesGroup = new List<string>();
    /// <summary>
    /// Starts at -1 in a fresh record; vibration and audio start enabled.
    /// </summary>
    [SerializeField]
    public int lastLevelSeed = -1;
    [SerializeField]
    public bool vibrationEnabled = true;
    [SerializeField]
    public bool audioEnabled = true;
}
