/*
 * Builds the login page from compiled XAML and, on disposal, releases the named child controls
 * before the base view disposes itself. Children are released by disposing them, clearing their
 * triggers or removing Command bindings from their tap recognizers.
 */
using Loyalty.Mobile.Views;
using Xamarin.CommunityToolkit.Converters;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;
using Loyalty.Mobile.Views.Converters;
using Loyalty.Mobile.ViewModels;
using Loyalty.Mobile.Views.Actions;

namespace Loyalty.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginView : DisposableView
    {
        public LoginView()
        {
            InitializeComponent();
        }

        public override void Dispose()
        {
            CustomCheckBoxView.Dispose();
            // Only tap recognizers are touched; any other recognizer type keeps its bindings.
            StackLayout.GestureRecognizers.ForEach(x => {
                if (x is TapGestureRecognizer recognizer)
                {
                    recognizer.RemoveBinding(TapGestureRecognizer.CommandProperty);
                }
            });

            ActionButton.Dispose();
            PhoneEntry.Dispose();

            // Triggers are cleared here, while the label's recognizers stay attached with only
            // their Command bindings removed.
            Label.Triggers.Clear();
            Label.GestureRecognizers.ForEach(x => {
                if (x is TapGestureRecognizer recognizer)
                {
                    recognizer.RemoveBinding(TapGestureRecognizer.CommandProperty);
                }
            });

            ModernActivityIndicatorView.Triggers.Clear();
            ModernActivityIndicatorView.Dispose();

            // Base disposal runs last, once every child above has been released.
            base.Dispose();
        }
    }
}
