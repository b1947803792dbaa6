/// <summary>
/// Identifies an inventory entry by a category plus a string id. Shared static instances cover the
/// currency, default best score, no-ad and player-level categories, and LEVEL_IDX maps to
/// PLAYER_LEVEL.
/// </summary>
[System.Serializable]
public class SavedDataTUType : OHM.UnityToolkit.Inventory.TUTypeStrId<SavedDataTUCategory>
{
    public static SavedDataTUType CURRENCY = new SavedDataTUType(SavedDataTUCategory.CURRENCY, string.Empty);
    public static SavedDataTUType BEST_SCORE_DEFAULT = new SavedDataTUType(SavedDataTUCategory.BEST_SCORE_DEFAULT, string.Empty);
    public static SavedDataTUType NO_AD = new SavedDataTUType(SavedDataTUCategory.NO_AD, string.Empty);
    public static SavedDataTUType LEVEL_IDX = new SavedDataTUType(SavedDataTUCategory.PLAYER_LEVEL, string.Empty);
    public SavedDataTUType(SavedDataTUCategory category, string id = "") : base(category, id) { }
}
