/*
 * Physical-card binding used during registration, where the loyalty token is supplied from outside
 * through InitLoyaltyCredentials instead of being fetched. Both request delegates send CardNumber,
 * the credentials provider's Url, the stored token and the application id. On success the loyalty
 * credentials are marked applicable, the app navigates to the home tabs, and the base success hook
 * runs. A verification step opens BindCardRegistrationViewModel over this page and hands it the
 * number and token.
 */
using Plugin.Settings.Abstractions;
using Loyalty.Mobile.Providers;
using Loyalty.Mobile.Services.Abstract;
using Loyalty.Mobile.Services.DTOs;
using Loyalty.Mobile.ViewModels.Abstract;
using Loyalty.Mobile.ViewModels.Args;
using Loyalty.Mobile.ViewModels.Extensions;
using Loyalty.Mobile.ViewModels.TabbedViewModels;
using Loyalty.Mobile.Views.Infrastructure;
using System;
using System.Threading;
using System.Threading.Tasks;


namespace Loyalty.Mobile.ViewModels.CardActivities
{
	public class PhysicalCardRegistrationViewModel : PhysicalCardCommonViewModel, IProperty, IPermanent
	{
		#region fields

		private string _token;

		#endregion

		#region properties

		protected override bool _isAutorization { get; } = true;

		#endregion

		#region ctor

		public PhysicalCardRegistrationViewModel(ICustomerProvider customerProvider,
												 IRemoteDataService remoteDataService,
												 IViewNavigation viewNavigation,
												 ISettings settings,
												 ILoyaltyCredentialsProvider loyaltyConnectionProvider,
												 IUserPreferencesUpdateService userPreferencesUpdateService)
												 : base(customerProvider,
														remoteDataService,
														viewNavigation,
														settings,
														loyaltyConnectionProvider,
														userPreferencesUpdateService)
		{

		}

		#endregion

		#region methods

		/// <summary>
		/// Call this before binding, because both request delegates read _token only when they run;
		/// without it they send null.
		/// </summary>
		public void InitLoyaltyCredentials(string token)
		{
			_token = token;
		}

		#region overrides

		/// <summary>
		/// After navigating back, the connectivity handler is detached and the reentrancy guard is
		/// cleared, so a request still waiting for a connection cannot block the next attempt.
		/// Loading is cleared after a 300 ms pause.
		/// </summary>
		protected override async Task GoBackCommandHandler(object obj)
		{
			await base.GoBackCommandHandler(obj);

			_connectivity.ConnectivityChanged -= Connectivity_ConnectivityChanged;
			Interlocked.Exchange(ref _concurrentBlocker, 0);
			await Task.Delay(300);
			SetIsLoading(false);
		}

		protected override Task OnBoundSuccessfullyAsync()
		{
			// Only a provider that implements ILoyaltyCredentialsProvider is marked applicable;
			// any other provider skips this step.
			if (_credentialsProvider is ILoyaltyCredentialsProvider loyaltyCredentialsProvider)
			{
				loyaltyCredentialsProvider.SetApplicable(true);
			}

			_viewNavigation.Navigate<HomeTabbedViewModel>();
			return base.OnBoundSuccessfullyAsync();
		}

		protected override Func<Task<CardVerificationDTO>> GetPhysicalCardVerificationAsync()
		{
			// The lambda captures the instance, so CardNumber and _token are read when the request
			// runs, not when the delegate is created.
			return
				() => _remoteDataService.GetPhysicalCardVerificationAsync(CardNumber, _credentialsProvider.Url, _token, CustomerProvider.ApplicationId);
		}

		protected override Func<Task<CardVerificationDTO>> SetPhysicalCardBindingAgreementAsync()
		{
			return
				() => _remoteDataService.SetPhysicalCardBindingAgreementAsync(CardNumber, _credentialsProvider.Url, _token, CustomerProvider.ApplicationId);
		}

		protected override async Task OnVerificationRequiredAsync(CardVerificationDTO verification)
		{
			// The description is set inside the navigation callback. The number and token are set
			// afterwards, and only when the returned view model is a
			// BindCardRegistrationViewModel.
			if (await _viewNavigation.NavigateOverAsync<BindCardRegistrationViewModel>(
				x =>
				{
					if (x is BindCardRegistrationViewModel viewModel)
						viewModel.Description = verification.Description;

					return Task.CompletedTask;
				}) is BindCardRegistrationViewModel bindCardRegistrationViewModel)
			{
				bindCardRegistrationViewModel.CardNumber = CardNumber;
				bindCardRegistrationViewModel.InitLoyaltyCredentials(_token);
			}
		}

		#endregion

		#endregion
	}
}
