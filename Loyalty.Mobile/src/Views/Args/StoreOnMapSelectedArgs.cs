/*
 * Event data carrying the store view model chosen on the map.
 */
using System;
using Loyalty.Mobile.ViewModels.Stores;

namespace Loyalty.Mobile.Views.Args
{
    public class StoreOnMapSelectedArgs : EventArgs
    {
        public StoreInfoViewModel SelectedStore { get; set; }
    }
}
