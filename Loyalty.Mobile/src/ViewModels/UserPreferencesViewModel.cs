/*
 * Holds two flags that choose which card-binding activities are enabled.
 */
namespace Loyalty.Mobile.ViewModels
{
    public class UserPreferencesViewModel
    {
        public bool VirtualCardBindingActivityEnabled { get; set; }

        public bool PhysicalCardBindingActivityEnabled { get; set; }
    }
}
