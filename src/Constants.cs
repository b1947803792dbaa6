/// <summary>
/// Maximum projectile distance, with its square (2500) precomputed for squared-distance
/// comparisons.
/// </summary>
public static class Constants
{
    public static readonly float projMaxDist = 50f;
    public static readonly float projMaxDistSqr = projMaxDist * projMaxDist;
}
