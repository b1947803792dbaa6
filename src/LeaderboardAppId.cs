/// <summary>
/// The game's own leaderboard ids; SocialPlatformConf maps each to the platform's id.
/// </summary>
public enum LeaderboardAppId
{
    DEFAULT
}
