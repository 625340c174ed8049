/*
 * Shows a purchase cheque and lets the user rate a bought product. The start-evaluate command
 * gives a rated cheque line to the shared product evaluation view model and makes it visible. The
 * submitted rating comes back as an OnProductEvaluationRequest event, and this class sends it to
 * the remote service. The event subscription is made on the first command, tracked by a flag, and
 * removed after a successful upload or on Dispose. Each upload outcome goes back through the task
 * source carried in the event args.
 */
using AutoMapper;
using Loyalty.Mobile.Exceptions;
using Loyalty.Mobile.Extensions;
using Loyalty.Mobile.Providers;
using Loyalty.Mobile.Resources;
using Loyalty.Mobile.Services.Abstract;
using Loyalty.Mobile.ViewModels.Abstract;
using Loyalty.Mobile.ViewModels.Args;
using Loyalty.Mobile.ViewModels.Bonuses;
using Loyalty.Mobile.ViewModels.Extensions;
using Loyalty.Mobile.Views.Infrastructure;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using LoyaltyMobileResources = Loyalty.Mobile.Resources;

namespace Loyalty.Mobile.ViewModels.Buys
{
    public class BuyViewModel : ChequeViewModel, IDisposable
    {
        /// <summary>
        /// True while this instance is subscribed to OnProductEvaluationRequest. It is checked
        /// before subscribing, so opening the evaluator for several lines attaches the handler only
        /// once, and it is reset wherever the handler is removed.
        /// </summary>
        private bool _isProductEvaluationRequestSubscribed;

        public BuyViewModel(
            decimal bonusRate,
            string currencySign,
            ICustomerProvider customerProvider,
            IRemoteDataService remoteDataService,
            IMapper mapper,
            ILoyaltyCredentialsProvider loyaltyCredentialsProvider,
            IViewNavigation viewNavigation,
            ProductEvaluationViewModel productEvaluationViewModel)
            : base(
                  bonusRate,
                  currencySign,
                  customerProvider,
                  remoteDataService,
                  mapper,
                  loyaltyCredentialsProvider,
                  viewNavigation)
        {
            Title = LoyaltyMobileResources.AppResources.Buy;
            this.AmountToPayCaption = LoyaltyMobileResources.AppResources.AmountToPayCaption;
            this.StartEvaluateCommand = new Command(this.EvaluateCommandHandler);
            this.ProductEvaluationViewModel = productEvaluationViewModel;
        }

        public ICommand StartEvaluateCommand { get; }

        public ProductEvaluationViewModel _productEvaluationViewModel;
        public ProductEvaluationViewModel ProductEvaluationViewModel
        {
            get => _productEvaluationViewModel;
            set => SetProperty(ref _productEvaluationViewModel, value);
        }

        public string AmountToPayCaption { get; }

        /// <summary>
        /// Takes the first bonus that implements IAccrualBonus, provided it is also a
        /// BonusViewModel, as the source of the validity window. If there is none, the stored dates
        /// and IsTimeRestricted keep their previous values. Either date alone is enough: a
        /// ValidationDate with a null ValidDateTime still gives true.
        /// </summary>
        public override void SetBonusTimeRestrictions(System.Collections.Generic.IEnumerable<BonusViewModel> bonuses)
        {
            if (bonuses.OfType<IAccrualBonus>().FirstOrDefault() is BonusViewModel accrualBonus)
            {
                this.ValidationDate = accrualBonus.ValidationDate;
                this.ValidDateTime = accrualBonus.ValidDateTime;
                this.IsTimeRestricted = this.ValidationDate.HasValue || this.ValidDateTime.HasValue;
            }
        }

        /// <summary>
        /// Detaches the evaluation handler and clears the flag that tracks it, keeping the two in
        /// step.
        /// </summary>
        public void Dispose()
        {
            this._isProductEvaluationRequestSubscribed = false;
            this.ProductEvaluationViewModel.OnProductEvaluationRequest -= ProductEvaluationViewModel_OnProductEvaluationRequest;
        }

        /// <summary>
        /// Ignores a null parameter, anything that is not a ChequeLineViewModel, and lines whose
        /// Rating is null. For a valid line it hands over the line and the cheque's low-evaluation
        /// reasons before showing the evaluator, then subscribes if not already subscribed.
        /// </summary>
        private void EvaluateCommandHandler(object parameter)
        {
            if ((parameter as ChequeLineViewModel) is ChequeLineViewModel chequeLine && chequeLine.Rating != null)
            {
                this.ProductEvaluationViewModel.ChequeLineViewModel = chequeLine;
                this.ProductEvaluationViewModel.LowEvaluationReasons = this.LowEvaluationReasons;

                this.ProductEvaluationViewModel.IsProductEvaluatorVisible = true;

                if (!_isProductEvaluationRequestSubscribed)
                {
                    _isProductEvaluationRequestSubscribed = true;
                    this.ProductEvaluationViewModel.OnProductEvaluationRequest += ProductEvaluationViewModel_OnProductEvaluationRequest;
                }
            }
        }

        /// <summary>
        /// Handles a rating submitted from the evaluator. The token is requested only after the
        /// connectivity check, and IsLoading is set only after both early exits, so those exits
        /// never leave it on.
        /// </summary>
        private async void ProductEvaluationViewModel_OnProductEvaluationRequest(object sender, ProductEvaluationArgs e)
        {
            // On the offline and missing-token paths, UploadResultTaskSource is completed with false.
            if (!_connectivity.IsConnected)
            {
                e.UploadResultTaskSource.TrySetResult(false);
                _viewNavigation.DisplayAlert(
                    AppResources.InternetConnectionIsLost,
                    AppResources.InternetConnectionLostDescription,
                    AppResources.Ok);
                return;
            }

            var loyaltyToken = await _loyaltyCredentialsProvider.GetTokenAsync();
            if (string.IsNullOrEmpty(loyaltyToken))
            {
                e.UploadResultTaskSource.TrySetResult(false);
                return;
            }

            this.IsLoading = true;
            await new Func<Task>(() =>
            {
                return _remoteDataService.EvaluateProductAsync(
                    _loyaltyCredentialsProvider.Url,
                    loyaltyToken,
                    CustomerProvider.ApplicationId,
                    e.ChequeId,
                    e.ProductId,
                    e.Evaluation,
                    e.ReasonIndex,
                    e.Comment,
                    CancellationToken.None);
            }).WithTryAsync(async () =>
            {
                // The task source gets true first so the waiting evaluator can continue. The
                // handler then unsubscribes itself and hides the evaluator, so the next evaluation
                // gets a fresh subscription from the command.
                e.UploadResultTaskSource.TrySetResult(true);

                this._isProductEvaluationRequestSubscribed = false;
                this.ProductEvaluationViewModel.OnProductEvaluationRequest -= ProductEvaluationViewModel_OnProductEvaluationRequest;
                this.ProductEvaluationViewModel.IsProductEvaluatorVisible = false;

                this.IsLoading = false;

                await _viewNavigation.DisplayAlertAsync(
                    AppResources.ProductEvaluationSentResult,
                    AppResources.ProductEvaluationSuccessSentDescription,
                    null,
                    AppResources.Ok)
                .ConfigureAwait(false);
            },
            ex =>
            {
                // On failure the task source gets false, while the subscription and the visible
                // evaluator are kept so the user can send again. A user-cancelled operation ends
                // without an alert, a LoyaltyException shows its own message, and anything else
                // shows a generic failure text.
                e.UploadResultTaskSource.TrySetResult(false);

                this.IsLoading = false;

                switch (ex)
                {
                    case OperationCanceledByUserException _:
                        break;
                    case LoyaltyException loyaltyException:
                        _viewNavigation.DisplayAlert(AppResources.Warning, loyaltyException.Message, AppResources.Ok);
                        break;
                    default:
                        _viewNavigation.DisplayAlert(
                            AppResources.ProductEvaluationSentResult,
                            AppResources.ProductEvaluationFailSentDescriptionPrologue,
                            AppResources.Ok);
                        break;
                }
            }).ConfigureAwait(false);
        }
    }
}
