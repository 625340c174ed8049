/*
 * Home tab of the tabbed shell; it is always visible and available. The tab shows a new-element
 * badge while it is deselected. Selecting it either refreshes the notification count on the
 * existing home view model or lets the base create that view model and run its first update.
 * Settings changes record authorization, and in demo mode they drop the view model's authorized
 * state.
 */
using Autofac;
using Loyalty.Mobile.Providers;
using Loyalty.Mobile.Resources;
using Loyalty.Mobile.ViewModels.TabbedViewModels.Abstract;
using Loyalty.Mobile.Infrastructure.Autofac;
using Xamarin.Forms;
using System.Threading.Tasks;

namespace Loyalty.Mobile.ViewModels.TabbedViewModels
{
    public class HomeTabbedViewModel : TabbedViewModel<HomeViewModel>, IMandatoryTabbedItem
    {
        private bool _isAuthorized;
        private bool _isNewElementCountVisible;

        public virtual bool IsNewElementCountVisible
        {
            get => _isNewElementCountVisible;
            private set => SetProperty(ref _isNewElementCountVisible, value);
        }

        public HomeTabbedViewModel(ILifetimeScope lifetimeScope, ICustomerProvider customerProvider)
            :base(lifetimeScope, customerProvider)
        {
            Title = AppResources.MianPage;
            Icon = ImageSource.FromFile($"{customerProvider.ImagePath}home.png");
            IsAvailable = IsVisible = true;
        }

        public override async Task OnSelectedAsync()
        {
            IsNewElementCountVisible = false;

            // If the home view model already exists, selection only refreshes the notification
            // count for an authorized user and skips the initial update.
            if (AssociatedViewModel != null)
            {
                if (_isAuthorized)
                    await AssociatedViewModel.UpdateNewNotificationsCountAsync();

                return;
            }

            await base.OnSelectedAsync();

            // After the base selection logic, the initial update runs only if a home view model
            // now exists and the last applied settings were authorized.
            if (AssociatedViewModel == null || !_isAuthorized)
                return;

            await AssociatedViewModel
                .InitiallyUpdateAsync()
                .ConfigureAwait(false);
        }

        public override void OnDeselected()
        {
            IsNewElementCountVisible = true;
        }

        public override async void ApplySettings(SettingsModel settings)
        {
            // The flag is stored before the checks, so later tab selections use it even when no
            // view model exists yet.
            _isAuthorized = settings.IsAuthorized;
            if (AssociatedViewModel == null || !settings.IsAuthorized)
            {
                // Only the demo build pushes the unauthorized state down to the home view model;
                // other builds leave its IsAuthorized as it was.
                if (AutofacSettings.IsDemo && AssociatedViewModel != null)
                    AssociatedViewModel.IsAuthorized = false;

                return;
            }

            await AssociatedViewModel
                .InitiallyUpdateAsync()
                .ConfigureAwait(false);
        }
    }
}
