/*
 * Event data naming the pressed key as a string.
 */
using System;

namespace Loyalty.Mobile.Views.Args
{
    public class KeyboardKeyPressedEventArgs : EventArgs
    {
        public string Key { get; set; }
    }
}
