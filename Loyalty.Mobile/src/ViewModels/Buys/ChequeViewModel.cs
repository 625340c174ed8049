/*
 * Holds a purchase or return cheque identified by Id: store, amounts, bonuses, lines and validity
 * dates, as bindable properties. UpdateAsync fills these from the remote service. After a
 * completed fetch IsUpdated is true and later calls return at once. When the device is offline,
 * UpdateAsync subscribes to connectivity changes and runs again once the connection returns.
 * Subclasses set Title and captions, may override SetBonusTimeRestrictions, and share the injected
 * services through protected fields. Equality and hashing use Id alone.
 */
using AutoMapper;
using Loyalty.Mobile.Exceptions;
using Loyalty.Mobile.Extensions;
using Loyalty.Mobile.Providers;
using Loyalty.Mobile.Resources;
using Loyalty.Mobile.Services.Abstract;
using Loyalty.Mobile.Services.DTOs;
using Loyalty.Mobile.ViewModels.Abstract;
using Loyalty.Mobile.ViewModels.Bonuses;
using Loyalty.Mobile.ViewModels.Extensions;
using Loyalty.Mobile.Views.Infrastructure;
using Plugin.Connectivity;
using Plugin.Connectivity.Abstractions;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Loyalty.Mobile.ViewModels.Buys
{
    public abstract class ChequeViewModel : BindableBaseViewModel, ITransactionItem
    {
        #region Infrastructure
        protected IViewNavigation _viewNavigation;
        protected IRemoteDataService _remoteDataService;
        /// <summary>
        /// Defaults to the plugin's current connectivity instance; subclasses use it for their own
        /// online checks.
        /// </summary>
        protected IConnectivity _connectivity = Plugin.Connectivity.CrossConnectivity.Current;
        /// <summary>
        /// Set while Connectivity_ConnectivityChanged is attached, so repeated offline UpdateAsync
        /// calls attach it only once.
        /// </summary>
        private bool _isConnetionChangedSubscribed;
        private IMapper _mapper;
        protected ILoyaltyCredentialsProvider _loyaltyCredentialsProvider;
        #endregion

        #region Backing fields
        private string _storeName;
        private string _storeAddress;
        private DateTime _date;
        private decimal _amount;
        private string _subtractedBonus;
        private string _accrualBonus;
        private decimal _discount;
        private decimal _paidAmount;
        private decimal _paymentGiftCard;
        private IEnumerable<ChequeLineViewModel> _chequeLines;
        private DateTime? _validationDate;
        private DateTime? _validDateTime;
        private bool _isLoading;
        private bool _isProfitEnabled;
        private IEnumerable<LowEvaluationReasonViewModel> _lowEvaluationReasons;
        #endregion

        #region Ctor
        protected ChequeViewModel(
            decimal bonusRate,
            string currencySign,
            ICustomerProvider customerProvider,
            IRemoteDataService remoteDataService,
            IMapper mapper,
            ILoyaltyCredentialsProvider loyaltyCredentialsProvider,
            IViewNavigation viewNavigation)
        {
            this._viewNavigation = viewNavigation;
            this._remoteDataService = remoteDataService;
            this._mapper = mapper;
            this._loyaltyCredentialsProvider = loyaltyCredentialsProvider;
            this.CustomerProvider = customerProvider;
            this.BonusRate = bonusRate;
            this.CurrencySign = currencySign;

            // Captions are read from resources once here; BonusShort and Available are lowercased
            // with invariant-culture rules.
            this.ChequeSum = AppResources.ChequeSum;
            this.BonusShort = AppResources.BonusShort.ToLowerInvariant();
            this.Available = AppResources.Available.ToLowerInvariant();
            this.From = AppResources.From;
            this.Till = AppResources.Till;
        }
        #endregion

        public ICustomerProvider CustomerProvider { get; }
        public virtual string CurrencySign { get; private set; }
        public virtual decimal BonusRate { get; private set; }
        /// <summary>
        /// Becomes true after a fetch completes without an exception, even when the service
        /// returned no cheque. Failed or cancelled fetches leave it false, so UpdateAsync can run
        /// again.
        /// </summary>
        public virtual bool IsUpdated { get; private set; }
        public virtual long? Id { get; set; }
        public string StoreName
        {
            get => _storeName;
            set => SetProperty(ref _storeName, value);
        }
        public string StoreAddress
        {
            get => _storeAddress;
            set => SetProperty(ref _storeAddress, value);
        }
        public DateTime Date
        {
            get => _date;
            set => SetProperty(ref _date, value);
        }
        public decimal Amount
        {
            get => _amount;
            set => SetProperty(ref _amount, value);
        }
        /// <summary>
        /// Computed, not stored, so it raises no change notification of its own; UpdateAsync raises
        /// one itself. Amount 100 and Discount 15 give 85.
        /// </summary>
        public decimal AmountToPay => Amount - Discount;
        /// <summary>
        /// Follows the same notification rule as AmountToPay; Amount 100 and PaidMoney 70 give 30.
        /// </summary>
        public decimal SavedAmount => Amount - PaidMoney;
        public string SubtractedBonus
        {
            get => _subtractedBonus;
            set => SetProperty(ref _subtractedBonus, value);
        }
        public string AccrualBonus
        {
            get => _accrualBonus;
            set => SetProperty(ref _accrualBonus, value);
        }
        public decimal Discount
        {
            get => _discount;
            set => SetProperty(ref _discount, value);
        }
        public decimal PaidMoney
        {
            get => _paidAmount;
            set => SetProperty(ref _paidAmount, value);
        }
        public decimal PaymentGiftCard
        {
            get => _paymentGiftCard;
            set => SetProperty(ref _paymentGiftCard, value);
        }
        public IEnumerable<ChequeLineViewModel> ChequeLines
        {
            get => _chequeLines;
            set => SetProperty(ref _chequeLines, value);
        }
        /// <summary>
        /// Plain property with no change notification; subclass overrides of
        /// SetBonusTimeRestrictions set it.
        /// </summary>
        public virtual bool IsTimeRestricted { get; set; }
        public DateTime? ValidationDate
        {
            get => _validationDate;
            set => SetProperty(ref _validationDate, value);
        }
        public DateTime? ValidDateTime
        {
            get => _validDateTime;
            set => SetProperty(ref _validDateTime, value);
        }

        public string ChequeSum { get; }
        public string BonusShort { get; }
        public string Available { get; }
        public string From { get; }
        public string Till { get; }

        /// <summary>
        /// Does nothing by default, so cheque types that do not override it ignore bonus time
        /// restrictions.
        /// </summary>
        public virtual void SetBonusTimeRestrictions(IEnumerable<BonusViewModel> bonuses) { }

        public string Title { get; protected set; }

        public virtual bool IsLoading
        {
            get => _isLoading;
            set => SetProperty(ref _isLoading, value);
        }
        public virtual bool IsProfitEnabled
        {
            get => _isProfitEnabled;
            set => SetProperty(ref _isProfitEnabled, value);
        }
        public IEnumerable<LowEvaluationReasonViewModel> LowEvaluationReasons
        {
            get => _lowEvaluationReasons;
            set => SetProperty(ref _lowEvaluationReasons, value);
        }

        /// <summary>
        /// Id must have a value before this runs, since the request reads Id.Value. When offline,
        /// it shows an alert and returns without touching IsLoading.
        /// </summary>
        public virtual async Task UpdateAsync()
        {
            if (IsUpdated)
            {
                return;
            }

            if (!_connectivity.IsConnected)
            {
                if (!_isConnetionChangedSubscribed)
                {
                    _connectivity.ConnectivityChanged += Connectivity_ConnectivityChanged;
                    _isConnetionChangedSubscribed = true;
                }

                _viewNavigation.DisplayAlert(
                    AppResources.InternetConnectionIsLost,
                    AppResources.InternetConnectionLostDescription,
                    AppResources.Ok);
                return;
            }

            this.IsLoading = true;
            var token = await _loyaltyCredentialsProvider.GetTokenAsync();
            await new Func<Task<ChequeDTO>>(() => _remoteDataService.GetCheque(Id.Value, _loyaltyCredentialsProvider.Url, token, CustomerProvider.ApplicationId, CancellationToken.None))
                .WithTryAsync(cheque =>
                {
                    if (cheque != null)
                    {
                        // Maps the DTO into a temporary ChequeViewModel, passing the cheque ID to
                        // the mapping through the context items. It then copies each field into
                        // this instance so bindings on this object update.
                        var chequeData = _mapper.Map<ChequeViewModel>(cheque, opt => opt.Items.TryAdd("chequeid", cheque.ID));
                        this.StoreName = chequeData.StoreName;
                        this.StoreAddress = chequeData.StoreAddress;
                        this.Date = chequeData.Date;
                        this.Amount = chequeData.Amount.ExtensionsDecimal();
                        this.Discount = chequeData.Discount.ExtensionsDecimal();
                        this.PaidMoney = chequeData.PaidMoney;
                        // Raised only after Amount, Discount and PaidMoney are all set, so the
                        // computed values read the final numbers.
                        OnPropertyChanged(nameof(this.AmountToPay));
                        OnPropertyChanged(nameof(this.SavedAmount));
                        this.SubtractedBonus = chequeData.SubtractedBonus;
                        this.AccrualBonus = chequeData.AccrualBonus;
                        this.PaymentGiftCard = chequeData.PaymentGiftCard;
                        this.ChequeLines = chequeData.ChequeLines;
                        this.ValidationDate = chequeData.ValidationDate;
                        this.ValidDateTime = chequeData.ValidDateTime;
                        this.LowEvaluationReasons = chequeData.LowEvaluationReasons;
                        // Enabled when the customer gained anything: paid less than the amount,
                        // got a discount, used a gift card or had bonuses subtracted. With Amount
                        // 100, PaidMoney 100, no discount or gift card and an empty
                        // SubtractedBonus, the result is false; a SubtractedBonus of "50" alone
                        // makes it true.
                        this.IsProfitEnabled = this.Amount - this.PaidMoney > 0 || this.Discount > 0 || this.PaymentGiftCard > 0 || !string.IsNullOrEmpty(this.SubtractedBonus);
                    }
                    this.IsLoading = false;
                    this.IsUpdated = true;
                },
                ex =>
                {
                    // A user-cancelled fetch ends quietly, while other failures show an alert,
                    // using the exception's message for LoyaltyException. IsUpdated stays false on
                    // every failure path.
                    if (ex is OperationCanceledByUserException)
                    {
                        this.IsLoading = false;
                        return;
                    }
                    else if (ex is LoyaltyException lex)
                    {
                        _viewNavigation.DisplayAlert(AppResources.DataReceiveError, lex.Message, AppResources.Ok);
                    }
                    else
                    {
                        _viewNavigation.DisplayAlert(AppResources.DataReceiveError, AppResources.RetryOrChangeCondition, AppResources.Ok);
                    }

                    this.IsLoading = false;
                }).ConfigureAwait(false);
        }

        /// <summary>
        /// Ignores events that report a lost connection. On reconnect it detaches itself and clears
        /// the flag before retrying, so a retry that finds the device offline again can subscribe
        /// anew.
        /// </summary>
        private async void Connectivity_ConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
        {
            if (!e.IsConnected)
            {
                return;
            }
            _connectivity.ConnectivityChanged -= Connectivity_ConnectivityChanged;
            _isConnetionChangedSubscribed = false;
            await this.UpdateAsync()
                .ConfigureAwait(false);
        }

        /// <summary>
        /// Two instances with the same Id are equal whatever their type or other data. Two with no
        /// Id are also equal, because Nullable equality treats two empty values as equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (!(obj is ChequeViewModel other)) return false;
            return Id.Equals(other.Id);
        }

        /// <summary>
        /// Agrees with Equals; an instance without an Id hashes to zero.
        /// </summary>
        public override int GetHashCode() => Id.GetHashCode();
    }

    /// <summary>
    /// Concrete subclass that adds nothing, leaving Title unset and bonus time restrictions
    /// ignored.
    /// </summary>
    public class NotImplementedChequeViewModel : ChequeViewModel
    {
        public NotImplementedChequeViewModel(
            decimal bonusRate,
            string currencySign,
            ICustomerProvider customerProvider,
            IRemoteDataService remoteDataService,
            IMapper mapper,
            ILoyaltyCredentialsProvider loyaltyConnectionProvider,
            IViewNavigation viewNavigation)
            : base(
                  bonusRate,
                  currencySign,
                  customerProvider,
                  remoteDataService,
                  mapper,
                  loyaltyConnectionProvider,
                  viewNavigation)
        {
        }
    }
}
