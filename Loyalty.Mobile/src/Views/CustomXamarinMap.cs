/*
 * Forms map with a bindable store-name switch, a plain route switch that defaults to true, and an
 * event that callers raise through RaiseInfoWindowOpenRequest to ask for an info window at a given
 * position.
 */
using System;
using Loyalty.Mobile.Views.Args;
using Xamarin.Forms;
using Xamarin.Forms.Maps;

namespace Loyalty.Mobile.Views
{
    public class CustomXamarinMap : Map
    {
        public static readonly BindableProperty IsStoreNameAvailableProperty =
            BindableProperty.Create(
                nameof(IsStoreNameAvailable), typeof(bool), typeof(CustomXamarinMap), defaultValue: null);

        public bool IsStoreNameAvailable
        {
            get => (bool) GetValue(IsStoreNameAvailableProperty);
            set => SetValue(IsStoreNameAvailableProperty, value);
        }

        public bool IsRouteAvailable { get; set; } = true;

        /// <summary>
        /// Does nothing when no handler is subscribed. Each call creates new args that carry only
        /// the position.
        /// </summary>
        public void RaiseInfoWindowOpenRequest(Position position)
        {
            OnInfoWindowOpenRequest?.Invoke(
                    this, 
                    new InfoWindowOpenRequestArgs { Position = position });
        }

        public event EventHandler<InfoWindowOpenRequestArgs> OnInfoWindowOpenRequest;


        public CustomXamarinMap() { }
    }
}
