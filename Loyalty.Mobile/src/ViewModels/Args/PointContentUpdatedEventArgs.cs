/*
 * Event data that carries point content as a string.
 */
using System;

namespace Loyalty.Mobile.ViewModels.Args
{
    public class PointContentUpdatedEventArgs : EventArgs
    {
        public string Content { get; set; }
    }
}
