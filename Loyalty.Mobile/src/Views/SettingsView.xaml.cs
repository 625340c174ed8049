/*
 * Settings page whose XAML is compiled at build time; disposal walks each child of the card stack,
 * clearing triggers and gesture recognizers on its named card parts, then hands off to the base
 * view's disposal.
 */
using Xamarin.CommunityToolkit.Converters;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace Loyalty.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SettingsView : DisposableView
    {
        public SettingsView()
        {
            InitializeComponent();
        }

        public override void Dispose()
        {
            CardStackLayout.Children.ForEach(
                x =>
                    {
                        // The null-conditional calls skip any child that has no element of that
                        // name.
                        x.FindByName<Label>("CardNumberLabel")?.Triggers.Clear();
                        x.FindByName<Grid>("MainCardGrid")?.Triggers.Clear();
                        x.FindByName<Grid>("MainCardGestureGrid")?.GestureRecognizers.Clear();
                        x.FindByName<Grid>("BlockCardGrid")?.GestureRecognizers.Clear();
                        x.FindByName<Grid>("BlockedCardGrid")?.GestureRecognizers.Clear();
                    });
            
            base.Dispose();
        }
    }
}
