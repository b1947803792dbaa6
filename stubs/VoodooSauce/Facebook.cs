// Stand-in for the Facebook SDK (Facebook.Unity), brought by VoodooSauce: imported, nothing used.
namespace Facebook.Unity { }
