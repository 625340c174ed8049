/*
 * Event data carrying the selected object, of any type.
 */
using System;

namespace Loyalty.Mobile.Views.Args
{
    public class ObjectSelectedEventArgs : EventArgs
    {
        public object Selected { get; set; }
    }
}
