/*
 * Event data that carries gift content as a string.
 */
using System;

namespace Loyalty.Mobile.ViewModels.Args
{
    public class GiftContentUpdatedEventArgs : EventArgs
    {
        public string Content { get; set; }
    }
}
