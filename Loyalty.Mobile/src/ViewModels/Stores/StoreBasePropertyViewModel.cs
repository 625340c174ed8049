/*
 * Abstract base holding a name and value pair that subclasses may override.
 */
namespace Loyalty.Mobile.ViewModels.Stores
{
    public abstract class StoreBasePropertyViewModel
    {
        public virtual string Name { get; set; }
        public virtual string Value { get; set; }
    }
}
