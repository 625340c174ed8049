/*
 * Builds cheque view models for purchases and returns. Each gets the bonus rate, currency sign,
 * cheque id and mapper from the caller, plus services injected once into the factory. The remote
 * data service, and for purchases a product evaluation view model, are resolved from the Autofac
 * lifetime scope on every call rather than held as fields.
 */
using Autofac;
using AutoMapper;
using Loyalty.Mobile.Providers;
using Loyalty.Mobile.Services.Abstract;
using Loyalty.Mobile.ViewModels.Abstract;
using Loyalty.Mobile.ViewModels.Buys;
using Loyalty.Mobile.Views.Infrastructure;
using Plugin.Connectivity.Abstractions;

namespace Loyalty.Mobile.ViewModels
{
    public class ChequeViewModelFactory : IChequeViewModelFactory
    {
        private ICustomerProvider _customerProvider;
        private ILifetimeScope _lifetimeScope;
        private IConnectivity _connectivity;
        private ILoyaltyCredentialsProvider _loyaltyCredentialsProvider;
        private IViewNavigation _viewNavigation;

        public ChequeViewModelFactory(ICustomerProvider customerProvider, ILifetimeScope lifetimeScope, IConnectivity connectivity, ILoyaltyCredentialsProvider loyaltyCredentialsProvider, IViewNavigation viewNavigation)
        {
            _customerProvider = customerProvider;
            _lifetimeScope = lifetimeScope;
            _connectivity = connectivity;
            _loyaltyCredentialsProvider = loyaltyCredentialsProvider;
            _viewNavigation = viewNavigation;
        }

        public ChequeViewModel GetBuy(decimal bonusRate, string currencySign, long? chequeId, IMapper mapper)
        {
            // Only the purchase view model takes a ProductEvaluationViewModel. Id is assigned by
            // the object initializer after the constructor has run, so the constructor cannot see
            // the cheque id.
            return new BuyViewModel(bonusRate, currencySign, _customerProvider, _lifetimeScope.Resolve<IRemoteDataService>(), _connectivity, mapper, _loyaltyCredentialsProvider, _viewNavigation, _lifetimeScope.Resolve<ProductEvaluationViewModel>())
            {
                Id = chequeId
            };
        }

        public ChequeViewModel GetReturn(decimal bonusRate, string currencySign, long? chequeId, IMapper mapper)
        {
            // Takes the same arguments as GetBuy except the evaluation view model; a null chequeId
            // leaves Id null.
            return new ReturnViewModel(bonusRate, currencySign, _customerProvider, _lifetimeScope.Resolve<IRemoteDataService>(), _connectivity, mapper, _loyaltyCredentialsProvider, _viewNavigation)
            {
                Id = chequeId
            };
        }
    }
}
