/// <summary>
/// What moves an achievement's progress. A challenge group's type says which achievements its
/// completed challenges count for.
/// </summary>
public enum CTAchievementType
{
    LEVEL,
    CONSECUTIVE_DAYS,
    CHALLENGES
}

/// <summary>
/// An achievement, done once its progress reaches targetCount. Skins name it by id to unlock with it.
/// </summary>
[System.Serializable]
public class CTAchievementDef
{
    public string id;
    public CTAchievementType conditionType;
    public int targetCount;
}
