/*
 * Event data carrying the map position whose info window is requested.
 */
using System;
using Xamarin.Forms.Maps;

namespace Loyalty.Mobile.Views.Args
{
    public class InfoWindowOpenRequestArgs : EventArgs
    {
        public Position Position { get; set; }
    }
}
