/// <summary>
/// Serializable inventory whose entries are keyed by SavedDataTUType.
/// </summary>
[System.Serializable]
public class SavedDataInventory : OHM.UnityToolkit.Inventory.Inventory<SavedDataTUType>
{

}
