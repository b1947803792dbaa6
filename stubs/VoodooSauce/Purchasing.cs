// Stand-in for Unity IAP (UnityEngine.Purchasing), brought by VoodooSauce: the failure reasons it reports.
namespace UnityEngine.Purchasing
{
    public enum InitializationFailureReason
    {
        PurchasingUnavailable
    }

    public enum PurchaseFailureReason
    {
        PaymentDeclined
    }
}
