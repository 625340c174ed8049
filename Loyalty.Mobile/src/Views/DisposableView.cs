/*
 * Base content view whose disposal only removes applied bindings; the dictionary overload ignores
 * its argument and calls the parameterless Dispose.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace Loyalty.Mobile.Views
{
    public abstract class DisposableView : ContentView, IDisposable
    {
        public virtual void Dispose()
        {
            UnapplyBindings();
        }

        public virtual void Dispose(IDictionary<string, Action<View>> disposeActions)
        {
            Dispose();
        }
    }
}
