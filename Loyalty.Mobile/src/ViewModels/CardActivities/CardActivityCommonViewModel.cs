/*
 * Shows a filtered list of card activities and binds a virtual card when one of them asks for it.
 * The constructor hooks the single VirtualCardViewModel among the activities and builds
 * CardActivities so only visible items appear, kept in source order. Each item's visibility change
 * re-filters the list and recomputes IsVisible. Binding is a two-step exchange: once the user
 * confirms, a first request fetches a verification, and only a Dialog verification the user
 * accepts leads to a second request that sends the binding agreement. An interlocked flag stops
 * overlapping requests, and offline requests wait on a task source that OnNetworkConnected
 * completes.
 */
using Loyalty.Mobile.Exceptions;
using Loyalty.Mobile.Infrastructure;
using Loyalty.Mobile.Providers;
using Loyalty.Mobile.Services.Abstract;
using Loyalty.Mobile.Services.DTOs;
using Loyalty.Mobile.ViewModels.Extensions;
using Loyalty.Mobile.ViewModels.Abstract;
using Loyalty.Mobile.Views.Infrastructure;
using Plugin.Settings.Abstractions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using TaskCompletionSource = System.Threading.Tasks.TaskCompletionSource<bool>;

namespace Loyalty.Mobile.ViewModels.CardActivities
{
    public abstract class CardActivityCommonViewModel : WebServiceViewModel
    {
        protected IViewNavigation _viewNavigation;

        /// <summary>
        /// A request that finds no connection awaits this before sending.
        /// </summary>
        private TaskCompletionSource _waitForConnectionTaskSource;
        private bool _isVisible;
        private bool _isLeftToolbarItemAvailable;

        /// <summary>
        /// Raised on every IsVisible assignment, even when the value does not change.
        /// </summary>
        public virtual event EventHandler VisibilityChanged;

        public virtual bool IsVisible
        {
            get => _isVisible;
            set
            {
                this.SetProperty(ref _isVisible, value);
                VisibilityChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public virtual bool IsLeftToolbarItemAvailable
        {
            get => _isLeftToolbarItemAvailable;
            protected set => this.SetProperty(ref _isLeftToolbarItemAvailable, value);
        }

        public string Title { get; }
        public CollectionViewSource<IProperty> CardActivities { get; private set; } = new CollectionViewSource<IProperty>();

        protected abstract void OnBoundSuccessfully();

        public CardActivityCommonViewModel(IViewNavigation viewNavigation,
                                     ICustomerProvider customerProvider,
                                     IRemoteDataService remoteDataService,
                                     ISettings settings,
                                     IList<IProperty> activities,
                                     ICredentialsProvider connectionProvider)
            : base(customerProvider, remoteDataService, settings, connectionProvider)
        {
            _viewNavigation = viewNavigation;

            Title = Resources.AppResources.CardReceiving;
            CommandText = Resources.AppResources.Approve;

            // Single throws unless the activities hold exactly one VirtualCardViewModel.
            activities.OfType<VirtualCardViewModel>().Single().CardRequested += VirtualCardViewModelOnCardRequested;

            // Items match by Title; the ordering predicate is true when the added item sits later
            // in the source list, so an item at index 3 goes after existing items at 0 to 2.
            CardActivities.Set(
                sourceCollection: activities,
                filterPredicate: x => x.IsVisible,
                identityPredicate: (one, another) => one.Title.Equals(another.Title),
                orderingingPredicate: (adding, existing) => activities.IndexOf(adding) > activities.IndexOf(existing),
                addingItemAction: adding => adding.VisibilityChanged += PropertyVisibilityChanged,
                deletingItemAction: deleting => deleting.VisibilityChanged -= PropertyVisibilityChanged);

            UpdateIsVisible();
        }

        /// <summary>
        /// Choosing Cancel returns with nothing changed.
        /// </summary>
        protected virtual async void VirtualCardViewModelOnCardRequested(object sender, EventArgs e)
        {
            bool confirm = await _viewNavigation.DisplayAlertAsync(
                Resources.AppResources.Warning,
                Resources.AppResources.VirtualCardReceivingConfirmation,
                Resources.AppResources.Ok,
                Resources.AppResources.Cancel);

            if (!confirm)
            {
                return;
            }

            await BindVirtualCardAsync().ConfigureAwait(false);
        }

        protected abstract Func<Task<CardVerificationDTO>> GetVirtualCardVerificationAsync();
        protected abstract Task SetVirtualCardBindingAgreementAsync();

        private async Task BindVirtualCardAsync()
        {
            // False covers a null verification, where binding already succeeded, and a refused or
            // absent dialog; in both cases loading is turned off and no agreement is sent.
            if (!await SendVirtualCardBindingRequestAsync(GetVirtualCardVerificationAsync()))
            {
                SetIsLoading(false);
                return;
            }

            // The agreement step returns null, so the success handler takes its null branch,
            // storing the setting and calling OnBoundSuccessfully.
            await SendVirtualCardBindingRequestAsync(
                async () =>
                {
                    await SetVirtualCardBindingAgreementAsync();
                    return null;
                })
                .ConfigureAwait(false);
        }

        private async Task<bool> SendVirtualCardBindingRequestAsync(Func<Task<CardVerificationDTO>> requestFunc)
        {
            // The flag is taken before the connectivity check, so a second request made while this
            // one waits offline returns false.
            if (Interlocked.Exchange(ref _concurrentBlocker, 1) != 0)
            {
                return false;
            }

            if (!_connectivity.IsConnected)
            {
                if (!_isConnetionChangedSubscribed)
                {
                    // The task source is created only with the first subscription; later offline
                    // calls await the same task.
                    _waitForConnectionTaskSource = new TaskCompletionSource();
                    _connectivity.ConnectivityChanged += Connectivity_ConnectivityChanged;
                    _isConnetionChangedSubscribed = true;
                }

                _viewNavigation.DisplayAlert(Resources.AppResources.InternetConnectionIsLost, Resources.AppResources.InternetConnectionLostDescription, Resources.AppResources.Ok);
                await _waitForConnectionTaskSource.Task;
            }

            SetIsLoading(true);
            // Set only when the verification asks for a dialog and the user accepts; any other
            // ActionType leaves it false.
            bool shouldContinue = false;
            await Extensions.CommonFuncExtentions.WithTryAsync(
                requestFunc,
                async verification =>
                {
                    if (verification == null)
                    {
                        _settings.AddOrUpdateValue("is-discount-card-exist", true);
                        OnBoundSuccessfully();
                        return;
                    }

                    if (verification.ActionType.Equals(ActionType.Dialog))
                    {
                        if (!await _viewNavigation.DisplayAlertAsync(Resources.AppResources.Confirmation, verification.Description, Resources.AppResources.Ok, Resources.AppResources.Cancel))
                        {
                            return;
                        }
                        shouldContinue = true;
                    }
                },
                ex =>
                {
                    // A user cancellation returns before IsSplashVisible is cleared; other
                    // failures show an alert and hide the splash.
                    SetIsLoading(false);
                    if (ex is OperationCanceledByUserException)
                    {
                        return;
                    }

                    if (ex is LoyaltyException lyaEx)
                    {
                        _viewNavigation.DisplayAlert(Resources.AppResources.Warning, lyaEx.Message, Resources.AppResources.Ok);
                    }
                    else
                    {
                        _viewNavigation.DisplayAlert(Resources.AppResources.Warning, Resources.AppResources.VirtualCardReceivingError, Resources.AppResources.Ok);
                    }

                    IsSplashVisible = false;
                }, CancellationToken.None);

            // Released after either outcome, so the agreement step can take the flag again.
            Interlocked.Exchange(ref _concurrentBlocker, 0);

            return shouldContinue;
        }

        private void PropertyVisibilityChanged(object sender, EventArgs e)
        {
            // Runs whenever an item's visibility flips, keeping the list and IsVisible in step.
            CardActivities.Filter(null);
            UpdateIsVisible();
        }

        protected override Task CommandHandlerAsync(object b)
        {
            _viewNavigation.Navigate(this);
            return Task.CompletedTask;
        }

        /// <summary>
        /// Visible only when at least one activity passes the filter.
        /// </summary>
        private void UpdateIsVisible() => IsVisible = CardActivities.Result.Any();

        /// <summary>
        /// Clearing the flag and completing the task source lets the request waiting in
        /// SendVirtualCardBindingRequestAsync carry on.
        /// </summary>
        protected override void OnNetworkConnected()
        {
            base.OnNetworkConnected();
            Interlocked.Exchange(ref _concurrentBlocker, 0);
            _waitForConnectionTaskSource.SetResult(true);
        }
    }
}
