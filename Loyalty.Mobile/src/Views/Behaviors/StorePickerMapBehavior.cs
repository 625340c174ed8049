using System;
using Loyalty.Mobile.ViewModels.Stores;
using Loyalty.Mobile.Views.Args;

namespace Loyalty.Mobile.Views.Behaviors
{
    /// <summary>
    /// The map of the store picker: a request from a pin's info window selects its store.
    /// </summary>
    public class StorePickerMapBehavior : MapBehavior
    {
        public event EventHandler<StoreOnMapSelectedArgs> Selected;

        protected override void OnStoreRequested(StoreInfoViewModel store)
        {
            Selected?.Invoke(this, new StoreOnMapSelectedArgs { SelectedStore = store });
        }
    }
}
