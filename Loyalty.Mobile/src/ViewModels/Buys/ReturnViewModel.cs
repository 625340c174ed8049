/*
 * Shows a return cheque, reusing all loading and state from the base cheque view model. It only
 * sets the return title and the captions the return screen binds to, reading them from resources
 * once in the constructor.
 */
using AutoMapper;
using Loyalty.Mobile.Providers;
using Loyalty.Mobile.Resources;
using Loyalty.Mobile.Services.Abstract;
using Loyalty.Mobile.ViewModels.Abstract;
using Loyalty.Mobile.Views.Infrastructure;

namespace Loyalty.Mobile.ViewModels.Buys
{
    /// <summary>
    /// Does not override SetBonusTimeRestrictions, so bonus time restrictions are ignored for
    /// returns.
    /// </summary>
    public class ReturnViewModel : ChequeViewModel
    {
        public ReturnViewModel(
            decimal bonusRate,
            string currencySign,
            ICustomerProvider customerProvider,
            IRemoteDataService remoteDataService,
            IMapper mapper,
            ILoyaltyCredentialsProvider loyaltyCredentialsProvider,
            IViewNavigation viewNavigation)
            : base(
                  bonusRate,
                  currencySign,
                  customerProvider,
                  remoteDataService,
                  mapper,
                  loyaltyCredentialsProvider,
                  viewNavigation)
        {
            Title = AppResources.Return;
            this.WrittenOffBonusesReturnCaption = AppResources.WrittenOffBonusesReturn;
            this.AccruedBonusesReturnCaption = AppResources.AccruedBonusesReturn;
            this.ReturnSumCaption = AppResources.ReturnSum;
            this.ReturnChequeSumCaption = AppResources.ReturnChequeSum;
            this.ChequeLinesCaption = AppResources.ChequeLinesCaption;
        }

        /// <summary>
        /// Read-only captions fixed at construction; they never change and raise no change
        /// notifications.
        /// </summary>
        public string WrittenOffBonusesReturnCaption { get; }
        public string AccruedBonusesReturnCaption { get; }
        public string ReturnSumCaption { get; }
        public string ReturnChequeSumCaption { get; }
        public string ChequeLinesCaption { get; }
    }
}
