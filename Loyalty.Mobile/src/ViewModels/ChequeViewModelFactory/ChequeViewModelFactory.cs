/*
 * Builds purchase and return cheque view models, passing in the customer provider, loyalty
 * credentials provider and navigation captured at construction. On each call it resolves the
 * remote data service from the Autofac lifetime scope, and for purchases a product evaluation view
 * model as well, so their lifetimes follow the scope's registrations. The caller supplies the
 * bonus rate, currency sign, mapper and optional cheque id. That id is assigned to Id through an
 * object initializer after construction.
 */
using Autofac;
using AutoMapper;
using Loyalty.Mobile.Providers;
using Loyalty.Mobile.Services.Abstract;
using Loyalty.Mobile.ViewModels.Abstract;
using Loyalty.Mobile.ViewModels.Buys;
using Loyalty.Mobile.Views.Infrastructure;

namespace Loyalty.Mobile.ViewModels.ChequeViewModelFactory
{
    public class ChequeViewModelFactory : IChequeViewModelFactory
    {
        private ICustomerProvider _customerProvider;
        private ILifetimeScope _lifetimeScope;
        private ILoyaltyCredentialsProvider _loyaltyCredentialsProvider;
        private IViewNavigation _viewNavigation;

        public ChequeViewModelFactory
        (
            ICustomerProvider customerProvider,
            ILifetimeScope lifetimeScope,
            ILoyaltyCredentialsProvider loyaltyCredentialsProvider,
            IViewNavigation viewNavigation
        )
        {
            _customerProvider = customerProvider;
            _lifetimeScope = lifetimeScope;
            _loyaltyCredentialsProvider = loyaltyCredentialsProvider;
            _viewNavigation = viewNavigation;
        }

        /// <summary>
        /// Returned as the ChequeViewModel base type; a null chequeId leaves Id null.
        /// </summary>
        public ChequeViewModel GetBuy(decimal bonusRate, string currencySign, long? chequeId, IMapper mapper)
        {
            return new BuyViewModel(
                bonusRate,
                currencySign,
                _customerProvider,
                _lifetimeScope.Resolve<IRemoteDataService>(),
                mapper,
                _loyaltyCredentialsProvider,
                _viewNavigation,
                _lifetimeScope.Resolve<ProductEvaluationViewModel>()
            )
            {
                Id = chequeId
            };
        }

        /// <summary>
        /// Same as GetBuy, but without a product evaluation view model.
        /// </summary>
        public ChequeViewModel GetReturn(decimal bonusRate, string currencySign, long? chequeId, IMapper mapper)
        {
            return new ReturnViewModel(
                bonusRate,
                currencySign,
                _customerProvider,
                _lifetimeScope.Resolve<IRemoteDataService>(),
                mapper,
                _loyaltyCredentialsProvider,
                _viewNavigation
            )
            {
                Id = chequeId
            };
        }
    }
}
