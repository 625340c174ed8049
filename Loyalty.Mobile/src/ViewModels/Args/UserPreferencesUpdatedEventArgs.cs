/*
 * Event data that carries two flags, one for virtual card binding and one for physical card
 * binding.
 */
using System;

namespace Loyalty.Mobile.ViewModels.Args
{
    public class UserPreferencesUpdatedEventArgs : EventArgs
    {
        public bool VirtualCardBindingActivityEnabled { get; set; }
        public bool PhysicalCardBindingActivityEnabled { get; set; }
    }
}
