/*
 * Event data that carries the selected store info view model.
 */
using Loyalty.Mobile.ViewModels.Stores;
using System;

namespace Loyalty.Mobile.ViewModels.Args
{
    public class StoreSelectedArgs : EventArgs
    {
        public StoreInfoViewModel Selected { get; set; }
    }
}
