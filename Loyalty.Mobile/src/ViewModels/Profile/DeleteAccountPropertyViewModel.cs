/*
 * Profile row whose command asks the settings update service to delete the account and then
 * navigates to the home tabbed screen.
 */
using Loyalty.Mobile.Resources;
using Loyalty.Mobile.Services.Abstract;
using Loyalty.Mobile.ViewModels.TabbedViewModels;
using Loyalty.Mobile.Views.Infrastructure;
using System;
using Xamarin.Forms;

namespace Loyalty.Mobile.ViewModels.Profile
{
	public class DeleteAccountPropertyViewModel : CommandPropertyViewModel
	{
		public DeleteAccountPropertyViewModel(IViewNavigation viewNavigation, ISettingsUpdateService _settingsUpdateService)
		{
			Caption = AppResources.DeleteAccount;

			Command = new Command(async () =>
			{
				await _settingsUpdateService.DeleteAccount();
				// Runs only after deletion completes; if DeleteAccount throws, navigation is
				// skipped.
				viewNavigation.Navigate< HomeTabbedViewModel>();
			});
		}
	}
}
