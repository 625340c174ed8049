/*
 * Event data that carries a visibility flag for the toolbar extension.
 */
using System;

namespace Loyalty.Mobile.ViewModels.Args
{
    public class ToolbarExtensionTappedEventArgs : EventArgs
    {
        public bool IsVisible { get; set; }
    }
}
