// Stand-in for the publisher SDK (VoodooSauce): the game's side of in-app purchases.
using UnityEngine.Purchasing;

namespace Com.VoodooSauce.Sdk
{
    public interface IPurchaseDelegate
    {
        void OnInitializeSuccess();
        void OnInitializeFailure(InitializationFailureReason reason);
        void OnPurchaseComplete(string productId);
        void OnPurchaseFailure(string productId, PurchaseFailureReason reason);
    }
}
