/*
 * Event data carrying the horizontal and vertical offsets of a drag.
 */
using System;

namespace Loyalty.Mobile.Views.Args
{
    public class DragEventArgs : EventArgs
    {
        public double XOffset { get; set; }
        public double YOffset { get; set; }
    }
}
