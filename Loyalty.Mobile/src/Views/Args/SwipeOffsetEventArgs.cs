/*
 * Event data carrying only the vertical offset of a swipe.
 */
using System;

namespace Loyalty.Mobile.Views.Args
{
    public class SwipeOffsetEventArgs : EventArgs
    {
        public double YOffset { get; set; }
    }
}
