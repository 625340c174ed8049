/*
 * Base view model for entering a physical card number and binding it in two remote steps. The
 * first step is a verification request. The second is an agreement request, sent only when the
 * verification returns a dialog that the user confirms. BindCardCommand hides the keyboard, runs
 * the verification through SendPhysicalCardBindingRequestAsync, and starts the agreement call only
 * when that returns true. Subclasses supply both request delegates and decide what happens on
 * success, on cancel and when a separate verification screen is needed. Visibility follows the
 * user-preferences service, which is subscribed in the constructor and unsubscribed in Reset.
 */
using Plugin.Settings.Abstractions;
using Loyalty.Mobile.Exceptions;
using Loyalty.Mobile.Providers;
using Loyalty.Mobile.Resources;
using Loyalty.Mobile.Services;
using Loyalty.Mobile.Services.Abstract;
using Loyalty.Mobile.Services.DTOs;
using Loyalty.Mobile.ViewModels.Abstract;
using Loyalty.Mobile.ViewModels.Args;
using Loyalty.Mobile.ViewModels.Extensions;
using Loyalty.Mobile.Views.Infrastructure;
using Plugin.Connectivity.Abstractions;
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace Loyalty.Mobile.ViewModels.CardActivities
{
	public abstract class PhysicalCardCommonViewModel : WebServiceViewModel
	{
		protected IViewNavigation _viewNavigation;

		#region fields

		private IUserPreferencesUpdateService _userPreferencesUpdateService;
		private TaskCompletionSource<bool> _waitForConnectionTaskSource;
		private bool _canBindCardExecute;
		private string _cardNumber;

		#endregion

		#region event

		public virtual event EventHandler<VisibilityChangedEventArgs> VisibilityChanged;

		#endregion

		#region Commands

		public ICommand BindCardCommand { get; }

		/// <summary>
		/// The setter calls ChangeCanExecute, so controls bound to BindCardCommand enable or
		/// disable as soon as the value changes.
		/// </summary>
		public bool CanBindCardExecute
		{
			get => _canBindCardExecute;
			set
			{
				SetProperty(ref _canBindCardExecute, value);
				(BindCardCommand as Command)?.ChangeCanExecute();
			}
		}

		public string CardNumber
		{
			get => _cardNumber;
			set
			{
				SetProperty(ref _cardNumber, value);
				// A null or empty number disables binding, and any non-empty text enables it; no
				// format is checked here.
				CanBindCardExecute = !string.IsNullOrEmpty(value);
			}
		}

		#endregion

		#region properties

		private bool _isVisible;
		public virtual bool IsVisible
		{
			get => _isVisible;
			protected set
			{
				SetProperty(ref _isVisible, value);
				// The event fires on every assignment, even when the value is unchanged, because
				// the result of SetProperty is not checked.
				VisibilityChanged?.Invoke(this, new VisibilityChangedEventArgs { IsVisible = value });
			}
		}

		public bool IsPermanent { get; }

		public ICommand GoBackCommand { get; }

		public string Title { get; }

		public string Description { get; }

		private bool _backButtonCanExecute;
		public bool BackButtonCanExecute
		{
			get => _backButtonCanExecute;
			set => SetProperty(ref _backButtonCanExecute, value);
		}

		#endregion

		#region ctor

		public PhysicalCardCommonViewModel(ICustomerProvider customerProvider,
									 IRemoteDataService remoteDataService,
									 IViewNavigation viewNavigation,
									 ISettings settings,
									 ICredentialsProvider connectionProvider,
									 IUserPreferencesUpdateService userPreferencesUpdateService)
									: base(customerProvider,
										   remoteDataService,
										   settings,
										   connectionProvider)
		{
			_viewNavigation = viewNavigation;

			_userPreferencesUpdateService = userPreferencesUpdateService;
			// Preference updates recompute IsVisible; Reset detaches this handler again.
			_userPreferencesUpdateService.Updated += UserPreferencesUpdateService_Updated;

			_backButtonCanExecute = true;

			Title = AppResources.AddCard;
			Description = AppResources.EnterCardNumber;
			CommandText = AppResources.Activate;

			// The predicate reads the backing field directly, and the CanBindCardExecute setter is
			// what makes the command re-query it.
			BindCardCommand = new Command(async x =>
				await BindCardCommandHandler(x)
				.ConfigureAwait(false),
				x => _canBindCardExecute);

			GoBackCommand = new Command(async x => await GoBackCommandHandler(x).ConfigureAwait(false));

			// Binding starts disabled until CardNumber receives text.
			CanBindCardExecute = false;
			UpdateIsVisible();
		}

		#endregion

		#region methods

		#region command handler

		/// <summary>
		/// Opening the activity pushes this view model over the current page; the navigation task
		/// is not awaited.
		/// </summary>
		protected override Task CommandHandlerAsync(object obj)
		{
			_viewNavigation.NavigateOverAsync(this);
			return Task.CompletedTask;
		}

		protected abstract Func<Task<CardVerificationDTO>> GetPhysicalCardVerificationAsync();
		protected virtual async Task BindCardCommandHandler(object obj)
		{
			_deviceService.HideSoftInput();
			await Task.Delay(100);

			// The first request gates the second. It returns false for a null response, a
			// non-dialog response, a declined dialog, an error, or another request already in
			// flight. Only a confirmed dialog returns true.
			if (!await SendPhysicalCardBindingRequestAsync(GetPhysicalCardVerificationAsync()))
			{
				return;
			}

			// The agreement response goes through the same mapping; its return value is ignored
			// because nothing follows it.
			await SendPhysicalCardBindingRequestAsync(SetPhysicalCardBindingAgreementAsync()).ConfigureAwait(false);
		}

		protected virtual Task GoBackCommandHandler(object b)
		{
			return _viewNavigation.BackwardAsync(1);
		}

		#endregion

		protected virtual Task OnBoundSuccessfullyAsync()
		{
			_settings.AddOrUpdateValue("is-discount-card-exist", true, null);
			return Task.CompletedTask;
		}

		protected virtual Task OnBindCanceledAsync()
		{
			return Task.CompletedTask;
		}

		protected abstract Func<Task<CardVerificationDTO>> SetPhysicalCardBindingAgreementAsync();
		protected abstract Task OnVerificationRequiredAsync(CardVerificationDTO cardVerification);

		#region eventHandlers

		private void UserPreferencesUpdateService_Updated(object sender, UserPreferencesUpdatedEventArgs e)
		{
			UpdateIsVisible();
		}

		#endregion

		#region helpers

		private void UpdateIsVisible()
		{
			// With no preferences loaded yet, the activity defaults to visible.
			IsVisible = _userPreferencesUpdateService.UserPreferences?.PhysicalCardBindingActivityEnabled ?? true;
		}

		/// <summary>
		/// Runs one request under a reentrancy guard and returns whether the caller should
		/// continue. Swapping _concurrentBlocker to 1 returns the old value; if that is 1, another
		/// request is running and this call returns false at once, leaving the guard untouched.
		/// </summary>
		private async Task<bool> SendPhysicalCardBindingRequestAsync(Func<Task<CardVerificationDTO>> requestFunc)
		{
			if (Interlocked.Exchange(ref _concurrentBlocker, 1) != 0) return false;
			// When offline, an alert is shown and the call suspends on
			// _waitForConnectionTaskSource. That source and the connectivity subscription are
			// created only once, guarded by _isConnetionChangedSubscribed.
			if (!_connectivity.IsConnected)
			{
				if (!_isConnetionChangedSubscribed)
				{
					_waitForConnectionTaskSource = new TaskCompletionSource<bool>();
					_connectivity.ConnectivityChanged += Connectivity_ConnectivityChanged;
					_isConnetionChangedSubscribed = true;
				}

				_viewNavigation.DisplayAlert(AppResources.InternetConnectionIsLost, AppResources.InternetConnectionLostDescription, AppResources.Ok);
				await _waitForConnectionTaskSource.Task;
			}

			SetIsLoading(true);

			bool shouldContinue = false;

			await requestFunc.WithTryAsync(
				async verification =>
				{
					// A null response counts as a finished binding: the card flag is stored and
					// the success hook runs, which stores the flag again in the base version.
					if (verification == null)
					{
						_settings.AddOrUpdateValue("is-discount-card-exist", true);
						await OnBoundSuccessfullyAsync().ConfigureAwait(false);
						return;
					}

					// Dialog responses ask the user. Cancel runs OnBindCanceledAsync, while OK
					// sets shouldContinue so the caller sends the agreement request. Every other
					// action type goes to the subclass's verification screen.
					if (verification.ActionType == ActionType.Dialog)
					{
						if (!await _viewNavigation.DisplayAlertAsync(AppResources.Confirmation, verification.Description, AppResources.Ok, AppResources.Cancel))
						{
							await OnBindCanceledAsync().ConfigureAwait(false);
						}
						else
						{
							shouldContinue = true;
						}
					}
					else
					{
						await OnVerificationRequiredAsync(verification).ConfigureAwait(false);
					}
				},
				ex =>
				{
                    // Loading is cleared first. A user cancellation shows nothing, a
                    // LoyaltyException shows its own message, and anything else shows the generic
                    // registration error.
                    SetIsLoading(false);
					if (ex is OperationCanceledByUserException)
						return;

					if (ex is LoyaltyException loyaltyException)
					{
						_viewNavigation.DisplayAlert(AppResources.Warning, loyaltyException.Message, AppResources.Ok);
					}
					else
					{
						_viewNavigation.DisplayAlert(AppResources.Warning, AppResources.PhysicCardRegistrationError, AppResources.Ok);
					}
                    IsSplashVisible = false;
				}, CancellationToken.None);
			// Clearing the guard after WithTryAsync completes lets the next request start.
			Interlocked.Exchange(ref _concurrentBlocker, 0);
			SetIsLoading(false);
			return shouldContinue;
		}

		#endregion

		#endregion

		public override void Reset()
		{
			// Detaching first stops preference updates from touching this instance after reset.
			_userPreferencesUpdateService.Updated -= UserPreferencesUpdateService_Updated;
			_userPreferencesUpdateService = null;

			base.Reset();
		}
	}
}
