// Stand-in for the maker's toolkit: namespaces the game imports but uses nothing from.
namespace OHM.UnityToolkit.CloudSave { }
namespace OHM.UnityToolkit.Tools { }
