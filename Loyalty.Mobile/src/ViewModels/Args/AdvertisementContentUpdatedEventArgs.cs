/*
 * Event data that carries advertisement content as a string.
 */
using System;

namespace Loyalty.Mobile.ViewModels.Args
{
    public class AdvertisementContentUpdatedEventArgs : EventArgs
    {
        public string Content { get; set; }
    }
}
