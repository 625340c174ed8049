/*
 * Physical-card binding in which each request first asks the loyalty credentials provider for a
 * token. On success the app navigates to the card tabs and, once that tab view model has finished
 * initializing, refreshes its associated view model. Cancelling the confirmation dialog also
 * returns to the card tabs. A verification step opens BindCardViewModel over the current page with
 * the response description and the card number.
 */
using Plugin.Settings.Abstractions;
using Loyalty.Mobile.Providers;
using Loyalty.Mobile.Services;
using Loyalty.Mobile.Services.Abstract;
using Loyalty.Mobile.Services.DTOs;
using Loyalty.Mobile.ViewModels.Abstract;
using Loyalty.Mobile.ViewModels.Args;
using Loyalty.Mobile.ViewModels.Extensions;
using Loyalty.Mobile.ViewModels.TabbedViewModels;
using Loyalty.Mobile.Views.Infrastructure;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Loyalty.Mobile.ViewModels.CardActivities
{
	public class PhysicalCardViewModel : PhysicalCardCommonViewModel, IProperty, IPermanent
	{
		#region fields

		protected CardUpdateService _cardUpdateService;

		#endregion

		#region ctor

		public PhysicalCardViewModel(ICustomerProvider customerProvider,
									 IRemoteDataService remoteDataService,
									 IViewNavigation viewNavigation,
									 ISettings settings,
									 ILoyaltyCredentialsProvider loyaltyConnectionProvider,
									 IUserPreferencesUpdateService userPreferencesUpdateService,
									 CardUpdateService cardUpdateService)
									: base(customerProvider,
										   remoteDataService,
										   viewNavigation,
										   settings,
										   loyaltyConnectionProvider,
										   userPreferencesUpdateService)
		{
			_cardUpdateService = cardUpdateService;
		}

		#endregion

		#region methods

		protected override Task OnBoundSuccessfullyAsync()
		{
			// The callback awaits InitializationTaskCompletion before UpdateAsync, so the refresh
			// never runs against an uninitialized tab. The navigation itself is not awaited; the
			// base hook then stores the card flag.
			_viewNavigation.Navigate<CardTabbedViewModel>(async viewModel =>
			{
				if (viewModel is not CardTabbedViewModel cardTabbedViewModel)
					return;

				await cardTabbedViewModel.InitializationTaskCompletion.Task;
				await cardTabbedViewModel.AssociatedViewModel.UpdateAsync();
			});
			return base.OnBoundSuccessfullyAsync();
		}

		protected override Task OnBindCanceledAsync()
		{
			// Declining the confirmation dialog still leaves the entry page and shows the card
			// tabs.
			_viewNavigation.Navigate<CardTabbedViewModel>();
			return base.OnBindCanceledAsync();
		}

		protected override Func<Task<CardVerificationDTO>> GetPhysicalCardVerificationAsync()
		{
			return async () =>
			{
				// A provider that is not an ILoyaltyCredentialsProvider makes the request throw
				// instead of sending without a token.
				if (_credentialsProvider is not ILoyaltyCredentialsProvider loyaltyCredentialsProvider)
					throw new NotImplementedException();

				// The token is requested each time the delegate runs, so a retried bind asks the
				// provider again.
				string token = await loyaltyCredentialsProvider.GetTokenAsync();
				return await _remoteDataService.GetPhysicalCardVerificationAsync(CardNumber, _credentialsProvider.Url, token, CustomerProvider.ApplicationId).ConfigureAwait(false);
			};
		}

		protected override Func<Task<CardVerificationDTO>> SetPhysicalCardBindingAgreementAsync()
		{
			return async () =>
			{
				if (_credentialsProvider is not ILoyaltyCredentialsProvider loyaltyCredentialsProvider)
					throw new NotImplementedException();

				string token = await loyaltyCredentialsProvider.GetTokenAsync();
				// This mirrors the verification delegate; only the remote call differs.
				return await _remoteDataService.SetPhysicalCardBindingAgreementAsync(CardNumber, _credentialsProvider.Url, token, CustomerProvider.ApplicationId).ConfigureAwait(false);
			};
		}

		protected override Task OnVerificationRequiredAsync(CardVerificationDTO verification)
		{
			// Unlike the registration variant, no token is passed on. The card number is set
			// inside the navigation callback, and the navigation task is returned to the caller.
			return _viewNavigation.NavigateOverAsync<BindCardViewModel>(x =>
			{
				if (x is BindCardViewModel bindCardViewModel)
				{
					bindCardViewModel.Description = verification.Description;
					bindCardViewModel.CardNumber = CardNumber;
				}

				return Task.CompletedTask;
			});
		}

		#endregion
	}
}
