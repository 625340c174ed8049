/*
 * Tears down the card view by unbinding and removing the layout's tap recognizers, disposing the
 * action button and activity indicator (after clearing its triggers), and then letting the base
 * view finish.
 */
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Loyalty.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PhysicalCardView : DisposableView
    {
        public PhysicalCardView()
        {
            InitializeComponent();
        }

        public override void Dispose()
        {
            // ToList takes a snapshot of the recognizers, which is what provides ForEach.
            StackLayout.GestureRecognizers.ToList().ForEach(x =>
            {
                if (x is TapGestureRecognizer gestureRecognizer)
                {
                    // Only tap recognizers carry command bindings here; other recognizer types are
                    // cleared below without unbinding.
                    gestureRecognizer.RemoveBinding(TapGestureRecognizer.CommandProperty);
                    gestureRecognizer.RemoveBinding(TapGestureRecognizer.CommandParameterProperty);
                }
            });

            StackLayout.GestureRecognizers.Clear();
            ActionButton.Dispose();
            ModernActivityIndicatorView.Triggers.Clear();
            ModernActivityIndicatorView.Dispose();

            // The base disposal runs last, after every named child has been released.
            base.Dispose();
        }
    }
}
