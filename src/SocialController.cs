using UnityEngine;

/// <summary>
/// Reports scores to the platform's leaderboards, with the ids given by its conf.
/// </summary>
public class SocialController : MonoBehaviour
{
    [SerializeField]
    private SocialPlatformConf conf;

    public void ReportScoreToLeaderboard(int score, LeaderboardAppId appId)
    {
        var leaderboard = conf.leaderboards.Find(l => l.appId == appId);
        if (leaderboard == null)
        {
            Debug.LogErrorFormat("No leaderboard configured for {0}.", appId);
            return;
        }

        Social.ReportScore(score, leaderboard.plateformId, success =>
        {
            Debug.LogFormat("Score {0} reported to leaderboard {1}: {2}", score, leaderboard.plateformId, success);
        });
    }
}
