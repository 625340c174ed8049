/*
 * Tab entry for the about-program page. It wraps an AboutViewModel and takes its title, wrapped
 * title and icon from resources and the customer's image path. Each time the tab is selected it
 * loads the page content, and the tab is shown only to authorized users.
 */
using Autofac;
using Loyalty.Mobile.Providers;
using Loyalty.Mobile.Resources;
using Loyalty.Mobile.ViewModels.Abstract;
using Loyalty.Mobile.ViewModels.TabbedViewModels.Abstract;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Loyalty.Mobile.ViewModels.TabbedViewModels
{
    public class AboutTabbedViewModel : TabbedViewModel<AboutViewModel>, IOptionalTabbedItem, ITabbedItem, IPermanent
    {
        public AboutTabbedViewModel(ILifetimeScope lifetimeScope, ICustomerProvider customerProvider) 
            : base(lifetimeScope, customerProvider)
        {
            Title = AppResources.AboutProgramm;
            WrapTitle = AppResources.AboutProgrammWrapTitle;
            Icon = ImageSource.FromFile(customerProvider.ImagePath + "about.png");
        }

        public override async Task OnSelectedAsync()
        {
            await base.OnSelectedAsync();
            // Returns early when base selection leaves no associated view model, so the initial
            // update never runs against null.
            if (AssociatedViewModel == null)
                return;
            await AssociatedViewModel.InitiallyUpdateAsync().ConfigureAwait(false);
        }

        public override void OnDeselected()
        {
            // Reset runs before base deselection, while AssociatedViewModel is still set; it
            // is skipped when no associated view model is present.
            AssociatedViewModel?.Reset();
            base.OnDeselected();
        }

        public override void ApplySettings(SettingsModel settings)
        {
            // Visibility and availability both follow the authorization flag, so a signed-out user
            // can neither see nor open this tab.
            IsVisible = IsAvailable = settings.IsAuthorized;
        }
    }

}
