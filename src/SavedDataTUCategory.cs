/// <summary>
/// Categories of the saved transaction units; SavedDataTUType predefines one type per category.
/// Saved by value, so new categories go at the end.
/// </summary>
public enum SavedDataTUCategory
{
    CURRENCY,
    BEST_SCORE_DEFAULT,
    NO_AD,
    PLAYER_LEVEL
}
