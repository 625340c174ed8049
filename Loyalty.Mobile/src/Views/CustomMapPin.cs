/*
 * Map pin that also carries a mode and a favourite flag, and lets code raise OnShowRouteRequested
 * to notify subscribers with the pin as sender.
 */
using System;
using Xamarin.Forms.Maps;

namespace Loyalty.Mobile.Views
{
    public class CustomMapPin : Pin
    {
        public event EventHandler OnShowRouteRequested;
        public NamedProperty Mode { get; set; }

        public bool IsFavorite { get; set; }

        public void RaiseOnShowRouteRequestedEvent()
        {
            OnShowRouteRequested?.Invoke(this, EventArgs.Empty);
        }
    }
}
