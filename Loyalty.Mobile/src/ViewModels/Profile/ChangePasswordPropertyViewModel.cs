/*
 * Profile row whose command opens the change-password screen over the current one, then runs that
 * screen's initial update.
 */
using Loyalty.Mobile.Resources;
using Loyalty.Mobile.Views.Infrastructure;
using System;
using Xamarin.Forms;

namespace Loyalty.Mobile.ViewModels.Profile
{
	public class ChangePasswordPropertyViewModel : CommandPropertyViewModel
	{
		public ChangePasswordPropertyViewModel(IViewNavigation viewNavigation)
		{
			Caption = AppResources.ChangePassword;

			Command = new Command(async () =>
			{
				// If navigation returns no ChangePasswordViewModel, the command ends without an
				// update.
				if (!(await viewNavigation.NavigateOverAsync<ChangePasswordViewModel>()
						is ChangePasswordViewModel changePasswordViewModel))
					return;
				await changePasswordViewModel.InitiallyUpdateAsync().ConfigureAwait(false);
			});
		}
	}
}
