/*
 * Generic event data that wraps a single value of any type.
 */
using System;

namespace Loyalty.Mobile.ViewModels.Args
{
    public class CommonArgs<T> : EventArgs
    {
        public T Value { get; set; }
    }
}
