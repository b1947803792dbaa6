// Stand-in for the Tapjoy SDK (Tapjoy), brought by VoodooSauce: imported, nothing used.
namespace Tapjoy { }
