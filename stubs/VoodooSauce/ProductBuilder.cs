// Stand-in for VoodooSauce's build info (ProductBuilder): imported, nothing used.
namespace ProductBuilder { }
