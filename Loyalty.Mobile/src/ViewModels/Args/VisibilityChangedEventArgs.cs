/*
 * Event data that carries a single visibility flag.
 */
using System;

namespace Loyalty.Mobile.ViewModels.Args
{
    public class VisibilityChangedEventArgs : EventArgs
    {
        public bool IsVisible { get; set; }
    }
}
