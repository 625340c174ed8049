/*
 * Web view that hands string payloads to a bindable command and detaches its bindings when
 * disposed.
 */
using System;
using System.Windows.Input;

using Xamarin.Forms;

namespace Loyalty.Mobile.Views
{
    public class JsCommandWebView : WebView, IDisposable {
        public static readonly BindableProperty FromJsCommandProperty = BindableProperty.Create("FromJsCommand", typeof(ICommand), typeof(JsCommandWebView));
        public ICommand FromJsCommand {
            get => (ICommand)GetValue(FromJsCommandProperty);
            set => SetValue(FromJsCommandProperty, value);
        }

        public void ExecuteCommand(string data)
        {
            // Does nothing while no command is set or bound.
            FromJsCommand?.Execute(data);
        }

        public virtual void Dispose() {
            // Removes the command binding first, then unapplies any other bindings still held by
            // this view.
            RemoveBinding(FromJsCommandProperty);
            UnapplyBindings();
        }
    }
}
