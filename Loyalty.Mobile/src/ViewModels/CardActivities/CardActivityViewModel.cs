/*
 * Runs the card activity screen for a signed-in customer. Before each virtual-card verification or
 * binding-agreement call, it fetches a fresh token from the loyalty credentials provider. Both
 * calls throw NotImplementedException when the stored provider is some other type. After a
 * successful binding, the app opens the card tabs, waits for them to initialize and refreshes
 * their associated view model before clearing loading. The class also supplies a one-step back
 * command, a command handler whose route depends on the activity count, and a Reset that resets
 * both card children before the base.
 */
using Loyalty.Mobile.Providers;
using Loyalty.Mobile.Services.Abstract;
using Loyalty.Mobile.Services.DTOs;
using Loyalty.Mobile.ViewModels.Abstract;
using Loyalty.Mobile.ViewModels.TabbedViewModels;
using Loyalty.Mobile.Views.Infrastructure;
using Plugin.Settings.Abstractions;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Loyalty.Mobile.ViewModels.CardActivities
{
    public class CardActivityViewModel : CardActivityCommonViewModel
    {
        private VirtualCardViewModel _virtualCardViewModel;
        private PhysicalCardViewModel _physicalCardViewModel;

        /// <summary>
        /// This mirrors the virtual-card child's visibility, so it changes whenever that child is
        /// shown or hidden.
        /// </summary>
        public bool CanAddVirtualCard => _virtualCardViewModel.IsVisible;

        public System.Windows.Input.ICommand GoBackCommand { get; }

        public CardActivityViewModel(IViewNavigation viewNavigation,
            ICustomerProvider customerProvider,
            IRemoteDataService remoteDataService,
            ISettings settings,
            ILoyaltyCredentialsProvider loyaltyConnectionProvider,
            PhysicalCardViewModel physicalCardViewModel,
            VirtualCardViewModel virtualCardViewModel)
            : base(viewNavigation, customerProvider, remoteDataService, settings,
                  new List<IProperty>
                  {
                      physicalCardViewModel,
                      virtualCardViewModel
                  },
                  loyaltyConnectionProvider)
        {
            _virtualCardViewModel = virtualCardViewModel;
            _physicalCardViewModel = physicalCardViewModel;

            IsLeftToolbarItemAvailable = true;

            // Each execution ignores its parameter and steps back one page through
            // GoBackCommandHandlerAsync.
            GoBackCommand = new Command(async x => await GoBackCommandHandlerAsync(x).ConfigureAwait(false));
        }

        protected override void OnBoundSuccessfully()
        {
            _viewNavigation.Navigate<CardTabbedViewModel>(async viewModel =>
            {
                // If navigation delivers any other view model, the callback returns here and
                // SetIsLoading(false) is not reached.
                if(!(viewModel is CardTabbedViewModel cardTabbedViewModel))
                {
                    return;
                }

                // Awaiting the tab's initialization first ensures UpdateAsync runs on a fully
                // initialized associated view model.
                await cardTabbedViewModel.InitializationTaskCompletion.Task;
                await cardTabbedViewModel.AssociatedViewModel.UpdateAsync();

                SetIsLoading(false);
            });
        }

        protected override Func<Task<CardVerificationDTO>> GetVirtualCardVerificationAsync()
        {
            return async () =>
            {
                if (!(_credentialsProvider is ILoyaltyCredentialsProvider loyaltyCredentialsProvider))
                {
                    throw new NotImplementedException();
                }

                // The token is requested again on every invocation rather than cached in a field.
                var token = await loyaltyCredentialsProvider.GetTokenAsync();
                return await _remoteDataService.GetVirtualCardVerificationAsync(_credentialsProvider.Url,
                    token,
                    CustomerProvider.ApplicationId,
                    CancellationToken.None).ConfigureAwait(continueOnCapturedContext: false);
            };
        }

        protected override async Task SetVirtualCardBindingAgreementAsync()
        {
            // The same type check as in the verification delegate is repeated here, because this
            // method is called on its own path.
            if (!(_credentialsProvider is ILoyaltyCredentialsProvider loyaltyCredentialsProvider))
            {
                throw new NotImplementedException();
            }

            var token = await loyaltyCredentialsProvider.GetTokenAsync();
            await _remoteDataService.SetVirtualCardBindingAgreementAsync(_credentialsProvider.Url,
                   token, CustomerProvider.ApplicationId, CancellationToken.None).ConfigureAwait(continueOnCapturedContext: false);
        }

        private Task GoBackCommandHandlerAsync(object obj)
        {
            return _viewNavigation.BackwardAsync(backwardStepCount: 1);
        }

        protected override Task CommandHandlerAsync(object obj)
        {
            // With exactly one activity, the physical-card page opens directly. With any other
            // count, for example 0 or 2, this view model itself is pushed over the current page.
            if (CardActivities.Result.Count == 1)
            {
                return _viewNavigation.NavigateOverAsync<PhysicalCardViewModel>();
            }

            return _viewNavigation.NavigateOverAsync(this);
        }

        public override void Reset()
        {
            // The virtual child is cleared through its ResetViewModel method and the physical
            // child through Reset. Both run before the base reset.
            _virtualCardViewModel.ResetViewModel();
            _physicalCardViewModel.Reset();

            base.Reset();
        }
    }
}
