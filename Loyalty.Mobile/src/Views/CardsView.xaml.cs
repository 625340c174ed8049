/*
 * Compiled XAML view whose disposal unbinds ActionButton's multi-trigger conditions, clears its
 * triggers and disposes the button before the base view.
 */
using System.Linq;

using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace Loyalty.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CardsView : DisposableView
    {
        public CardsView()
        {
            InitializeComponent();
        }

        public override void Dispose()
        {
            // Only BindingCondition entries inside MultiTrigger triggers get their Binding nulled;
            // the ToList copies iterate snapshots, and other trigger kinds are left untouched.
            ActionButton.Triggers.ToList()
                .ForEach(x =>
                {
                    if (x is MultiTrigger mt)
                    {
                        mt.Conditions.ToList().ForEach(y =>
                        {
                            if (y is BindingCondition bc)
                            {
                                bc.Binding = null;
                            }
                        });
                    }
                });
            // Runs after unbinding, while the conditions are still reachable through the
            // collection.
            ActionButton.Triggers.Clear();
            ActionButton.Dispose();
            base.Dispose();
        }
    }
}
