/// <summary>
/// Serializable transaction unit that pairs a SavedDataTUType with a count; one constructor builds
/// the type from a category and an id.
/// </summary>
[System.Serializable]
public class SavedDataTU : OHM.UnityToolkit.Inventory.TransactionUnit<SavedDataTUType>
{
    public SavedDataTU(SavedDataTUCategory cat, string id, int count) : base(new SavedDataTUType(cat, id), count) { }
    public SavedDataTU(SavedDataTUType type, int count) : base(type, count) { }
}
