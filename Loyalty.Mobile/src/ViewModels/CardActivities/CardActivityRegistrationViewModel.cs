/*
 * Runs the card activity screen during registration, where the token arrives from outside rather
 * than from the credentials provider. InitLoyaltyCredentials stores the token and hands it to the
 * physical-card child. The virtual-card verification and binding-agreement calls then read that
 * stored token, so it is null until InitLoyaltyCredentials is called. After a successful binding,
 * the loyalty provider is marked applicable and the app moves to the home tabs.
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

namespace Loyalty.Mobile.ViewModels.CardActivities
{
    public class CardActivityRegistrationViewModel : CardActivityCommonViewModel
    {
        private string _token;
        private PhysicalCardRegistrationViewModel _physicalCardRegistrationViewModel;

        protected override bool _isAutorization { get; } = true;

        public CardActivityRegistrationViewModel(IViewNavigation viewNavigation,
            ICustomerProvider customerProvider,
            IRemoteDataService remoteDataService,
            ISettings settings,
            ILoyaltyCredentialsProvider loyaltyCredentialsProvider,
            PhysicalCardRegistrationViewModel physicalCardRegistrationViewModel,
            VirtualCardViewModel virtualCardViewModel)
            : base(viewNavigation, customerProvider, remoteDataService, settings,
                  new List<IProperty>
                  {
                      physicalCardRegistrationViewModel,
                      virtualCardViewModel
                  },
                  loyaltyCredentialsProvider)
        {
            _physicalCardRegistrationViewModel = physicalCardRegistrationViewModel;
        }

        public void InitLoyaltyCredentials(string token)
        {
            _token = token;
            // The physical-card child gets the same token, so both card paths work with one
            // credential.
            _physicalCardRegistrationViewModel.InitLoyaltyCredentials(token);
        }

        protected override void OnBoundSuccessfully()
        {
            // The flag is set only when the stored provider is a loyalty credentials provider.
            // Navigation to the home tabs goes ahead either way.
            if (_credentialsProvider is ILoyaltyCredentialsProvider loyaltyConnectionProvider)
            {
                loyaltyConnectionProvider.SetApplicable(applicable: true);
            }

            // Loading is cleared inside the callback that Navigate is given, so the busy state
            // lasts until navigation calls it.
            _viewNavigation.Navigate<HomeTabbedViewModel>(x =>
            {
                SetIsLoading(false);
                return Task.CompletedTask;
            });
        }

        protected override Func<Task<CardVerificationDTO>> GetVirtualCardVerificationAsync()
        {
            // The delegate reads _token when it is invoked, not when it is created, so a token set
            // later is still used.
            return () =>
            {
                return _remoteDataService.GetVirtualCardVerificationAsync(_credentialsProvider.Url,
                    _token,
                    CustomerProvider.ApplicationId,
                    CancellationToken.None);
            };
        }

        protected override Task SetVirtualCardBindingAgreementAsync()
        {
            return _remoteDataService.SetVirtualCardBindingAgreementAsync(_credentialsProvider.Url,
                _token,
                CustomerProvider.ApplicationId,
                CancellationToken.None);
        }
    }
}
