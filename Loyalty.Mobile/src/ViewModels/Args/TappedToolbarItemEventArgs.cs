/*
 * Event data that carries the tapped toolbar item, typed only as object.
 */
using System;

namespace Loyalty.Mobile.ViewModels.Args
{
    public class TappedToolbarItemEventArgs : EventArgs
    {
        public object TappedToolbarItem { get; set; }
    }
}
