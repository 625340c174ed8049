/*
 * A command-only profile row captioned with the card-management text. Tapping it navigates to
 * SettingsViewModel. When navigation returns that view model, the row runs its
 * InitiallyUpdateAsync; a null or other result skips the update.
 */
using Loyalty.Mobile.Resources;
using Loyalty.Mobile.ViewModels.TabbedViewModels;
using Loyalty.Mobile.Views.Infrastructure;
using System;
using Xamarin.Forms;

namespace Loyalty.Mobile.ViewModels.Profile
{
    public class SettingsPropertyViewModel : CommandPropertyViewModel
    {
        public SettingsPropertyViewModel(IViewNavigation viewNavigation)
        {
            Caption = AppResources.CardManagement;
            Command = new Command(async () =>
            {
                if ((await viewNavigation.NavigateOverAsync<SettingsViewModel>() is SettingsViewModel settingsVM))
                {
                    await settingsVM.InitiallyUpdateAsync().ConfigureAwait(false);
                }
            });
        }
    }
}
