/*
 * Adds a second command that raises ToJsEvent for CategorySignChangeEventArgs parameters, plus a
 * bindable image path string. The constructor stores that command as the property's own value, so
 * whoever executes it reaches the event's subscribers. Disposal clears both bindings and then runs
 * the base cleanup.
 */
using System;
using System.Windows.Input;
using Loyalty.Mobile.ViewModels.Args;

using Xamarin.Forms;

namespace Loyalty.Mobile.Views
{
    public class JsWebView : JsCommandWebView
    {
        public event EventHandler<CategorySignChangeEventArgs> ToJsEvent;

        public static readonly BindableProperty ToJsCommandProperty = BindableProperty.Create("ToJsCommand", typeof(ICommand), typeof(JsWebView));
        public ICommand ToJsCommand
        {
            get => (ICommand)GetValue(ToJsCommandProperty);
            set => SetValue(ToJsCommandProperty, value);
        }

        public static readonly BindableProperty ImagePathProperty = BindableProperty.Create("ImagePath", typeof(string), typeof(JsWebView));
        public string ImagePath {
            get => (string)GetValue(ImagePathProperty);
            set => SetValue(ImagePathProperty, value);
        }

        public JsWebView() {
            SetValue(ToJsCommandProperty, new Command(x => {
                var args = x as CategorySignChangeEventArgs;
                // Any parameter that is not CategorySignChangeEventArgs, including null, is
                // ignored, so subscribers only receive typed args.
                if (args == null) {
                    return;
                }
                ToJsEvent?.Invoke(this, args);
            }));
        }

        public override void Dispose() {
            RemoveBinding(ToJsCommandProperty);
            RemoveBinding(ImagePathProperty);

            // Base disposal runs last, removing the inherited command binding and unapplying the
            // remaining bindings.
            base.Dispose();
        }
    }
}
