/*
 * Asset holding, as an inspector list, pairs of leaderboard app identifier and platform-side
 * identifier string.
 */
using UnityEngine;
using System.Collections.Generic;

[CreateAssetMenu(fileName = "social_conf", menuName = "TORVEVIK/Social/New SocialPlatformConf")]
public class SocialPlatformConf : ScriptableObject {

    public List<LeaderboardConf> leaderboards;

}

[System.Serializable]
public class LeaderboardConf {
    public LeaderboardAppId appId;
    public string plateformId;
}
