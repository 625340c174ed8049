/*
 * Code-behind for a compiled-XAML view whose disposal detaches tap-command bindings from the stack
 * layout, disposes the action button and activity indicator after clearing its triggers, and only
 * then runs the base disposal.
 */
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Loyalty.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CheckPhysicalCardPinCodeView : DisposableView
    {
        public CheckPhysicalCardPinCodeView()
        {
            InitializeComponent();
        }

        public override void Dispose()
        {
            // Iterates a ToList copy of the recognizers; only tap recognizers lose their command
            // bindings, and any other recognizer is left untouched.
            StackLayout.GestureRecognizers.ToList().ForEach(x =>
            {
                if (x is TapGestureRecognizer tapGestureRecognizer)
                {
                    tapGestureRecognizer.RemoveBinding(TapGestureRecognizer.CommandProperty);
                    tapGestureRecognizer.RemoveBinding(TapGestureRecognizer.CommandParameterProperty);
                }
            });

            ActionButton.Dispose();

            ModernActivityIndicatorView.Triggers.Clear();
            ModernActivityIndicatorView.Dispose();

            base.Dispose();
        }
    }
}
