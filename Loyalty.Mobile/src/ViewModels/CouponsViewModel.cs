/*
 * Loads the customer's coupons from the remote service and renders them as one HTML page for a web
 * view. The constructor starts reading two embedded text resources in the background, and
 * UpdateCoupons awaits that work before building the page. Loading is guarded by
 * _concurrentBlocker. When offline, the load is stored in _onConnectedDelayFunc and a connectivity
 * handler is attached once. Pull-to-refresh sets IsRefreshing first, which keeps the full-screen
 * loading indicator hidden. Each coupon in the page calls invokeCSCode with its encoded number.
 * ShowCouponCodeCommand opens a barcode view, which is kept so ResetAsync can reset it later.
 */
using Loyalty.Mobile.Resources;
using Loyalty.Mobile.Services;
using Loyalty.Mobile.Services.Abstract;
using Loyalty.Mobile.Services.DTOs;
using Loyalty.Mobile.ViewModels.Abstract;
using Plugin.Settings.Abstractions;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using Loyalty.Mobile.Views.Infrastructure;
using Loyalty.Mobile.ViewModels.Extensions;
using Loyalty.Mobile.Exceptions;
using Loyalty.Mobile.Providers;

namespace Loyalty.Mobile.ViewModels
{
    public class CouponsViewModel : WebServiceViewModel
    {
        protected string _script;
        protected string _scaleMeta;

        private readonly Task _javaScriptInitializationTask;
        private readonly IViewNavigation _viewNavigation;

        private BarcodeViewModel _barcodeViewModel;
        private HtmlWebViewSource _source;
        private bool _isRefreshing;

        public HtmlWebViewSource Source
        {
            get => _source;
            private set => SetProperty(ref _source, value);
        }

        public virtual bool IsRefreshing
        {
            get => _isRefreshing;
            private set => SetProperty(ref _isRefreshing, value);
        }

        public ICommand ShowCouponCodeCommand { get; private set; }

        public ICommand PullToRefreshCommand { get; }

        public CouponsViewModel(IViewNavigation viewNavigation, ICustomerProvider customerProvider,
            IRemoteDataService remoteDataService, ISettings settings,
            ILoyaltyCredentialsProvider loyaltyConnectionProvider)
            : base(customerProvider, remoteDataService, settings, loyaltyConnectionProvider)
        {
            // Resource reading runs off the constructor's thread. Its completion is awaited only
            // when coupons arrive.
            _javaScriptInitializationTask = Task.Run(() => Initialize());
            _viewNavigation = viewNavigation;

            ShowCouponCodeCommand = new Command(async (x) => await ShowCouponCodeCommandHandler(x).ConfigureAwait(false));
            PullToRefreshCommand = new Command(async (x) => await PullToRefreshCommandHandler(x));
        }

        public Task InitiallyUpdateAsync() => CommandHandlerAsync(null);

        /// <summary>
        /// This does nothing until a barcode has been shown at least once.
        /// </summary>
        public Task ResetAsync()
        {
            if (_barcodeViewModel == null)
                return Task.CompletedTask;

            return _barcodeViewModel.ResetAsync();
        }

        /// <summary>
        /// Fills _script and _scaleMeta from two fixed manifest resource names.
        /// </summary>
        private void Initialize()
        {
            var assembly = typeof(CouponsViewModel).GetTypeInfo().Assembly;
            using (var stream = assembly.GetManifestResourceStream("Loyalty.Mobile.Resources.favoriteCategoryHtmlScript.txt"))
            using (var reader = new StreamReader(stream))
            {
                _script = reader.ReadToEnd();
                var metaScrStream = new StreamReader(assembly.GetManifestResourceStream("Loyalty.Mobile.Resources.scaleMetaData.txt"));
                _scaleMeta = metaScrStream.ReadToEnd();
            }
        }

        protected override async Task CommandHandlerAsync(object parameter)
        {
            // With any other credentials provider type, no load happens.
            if (!(_credentialsProvider is ILoyaltyCredentialsProvider loyaltyCredentialsProvider))
                return;

            // Wrapped in a delegate so the same load can run now or be replayed when the
            // connection returns.
            Func<Task> loadCouponsAsync = async () =>
            {
                // If a load is already running, only the refresh spinner is cleared.
                if (Interlocked.CompareExchange(ref _concurrentBlocker, 1, 0) != 0)
                {
                    IsRefreshing = false;
                    return;
                }

                // The full loading indicator appears only on a first load with nothing rendered,
                // not on pull-to-refresh.
                if (!IsRefreshing && (Source == null || string.IsNullOrEmpty(Source.Html)))
                    SetIsLoading(true);

                var token = await loyaltyCredentialsProvider.GetTokenAsync();
                await CommonFuncExtentions.WithTryAsync(() => _remoteDataService.GetCoupons(loyaltyCredentialsProvider.Url, token,
                        CustomerProvider.ApplicationId, CancellationToken.None),
                    UpdateCoupons,
                    HandleError,
                    CancellationToken.None);

                SetIsLoading(false);
                IsRefreshing = false;
                Interlocked.CompareExchange(ref _concurrentBlocker, 0, 1);
            };

            if (!_connectivity.IsConnected)
            {
                // The handler is subscribed once. Each offline call replaces the stored load with
                // the latest one.
                if (!_isConnetionChangedSubscribed)
                {
                    _connectivity.ConnectivityChanged += Connectivity_ConnectivityChanged;
                    _isConnetionChangedSubscribed = true;
                }
                _onConnectedDelayFunc = loadCouponsAsync;
                IsRefreshing = false;
                SetSplash(AppResources.InternetConnectionIsLost, AppResources.InternetConnectionLostDescription);
                return;
            }

            await loadCouponsAsync().ConfigureAwait(false);
        }

        protected async virtual Task ShowCouponCodeCommandHandler(object parameter)
        {
            // A null or empty code, or a navigation result that is not a BarcodeViewModel, does
            // nothing.
            if (parameter is string code && !string.IsNullOrEmpty(code)
                && await _viewNavigation.NavigateOverAsync<BarcodeViewModel>() is BarcodeViewModel barcodeViewModel)
            {
                _barcodeViewModel = barcodeViewModel;
                await barcodeViewModel.DisplayBarcodeAsync(code).ConfigureAwait(false);
            }
        }

        private async Task UpdateCoupons(IEnumerable<CouponDTO> coupons)
        {
            await _javaScriptInitializationTask;

            // When the argument is already a List, the cast returns that same object, so Reverse
            // reorders the caller's list in place.
            var couponsList = coupons as List<CouponDTO> ?? coupons.ToList();
            couponsList.Reverse();
            string JQResource = "<script src=\"https://code.jquery.com/jquery-1.11.0.min.js\"></script>";
            var innerHtmlStrBuilder = new StringBuilder();

            // Coupons are separated by a 20px spacer, with none after the last one. For example, 3
            // coupons produce 3 divs and 2 spacers. Message is inserted as markup unchanged, while
            // Number passes through EncodeJsString.
            for (int i = 0; i < couponsList.Count; i++)
            {
                var element = couponsList.ElementAt(i);
                innerHtmlStrBuilder.Append($"<div style=\" margin: 0px -5px;\" onclick=\"javascript: invokeCSCode('{EncodeJsString(element.Number?.ToString())}');\">{element.Message}</div>");
                if (i < couponsList.Count - 1)
                {
                    innerHtmlStrBuilder.Append($"<p style=\"background-color: transparent; margin:0px; height: 20px; width: 100 % \"></p>");
                }
            }
            var innerHtmlStr = innerHtmlStrBuilder.ToString();

            // This is empty only when there are no coupons, because every coupon adds a non-empty
            // div. In that case the splash is shown and Source keeps its previous page.
            if (string.IsNullOrEmpty(innerHtmlStr))
            {
                SetSplash(AppResources.CouponSplashHeader, AppResources.CouponSplashDescription);
                return;
            }

            IsSplashVisible = false;
            // The page is built in this order: scale meta, then jQuery, then the coupon markup,
            // with the loaded script last in the body.
            Source = new HtmlWebViewSource
            {
                Html = string.IsNullOrEmpty(innerHtmlStr) ? string.Empty : $"<html>{_scaleMeta}<body>{JQResource}{innerHtmlStr}{_script}</body></html>"
            };
        }

        private static string EncodeJsString(string value)
        {
            if (string.IsNullOrEmpty(value))
                return string.Empty;

            var builder = new StringBuilder(value.Length);
            foreach (var c in value)
            {
                if (c < 128 && char.IsLetterOrDigit(c))
                    builder.Append(c);
                else
                    builder.Append("\\u").Append(((int)c).ToString("x4"));
            }
            return builder.ToString();
        }

        private Task PullToRefreshCommandHandler(object parameter)
        {
            // Set before loading so CommandHandlerAsync skips the full loading indicator.
            IsRefreshing = true;
            return CommandHandlerAsync(parameter);
        }

        /// <summary>
        /// A user cancellation is silent. A LoyaltyException shows its own message, and any other
        /// error shows a generic one. If nothing has been rendered yet, the message appears as a
        /// splash; otherwise it appears as an alert so the existing page stays visible.
        /// </summary>
        void HandleError(Exception ex)
        {
            switch (ex)
            {
                case OperationCanceledByUserException _:
                    return;
                case LoyaltyException loyaltyException:
                    if (Source == null || string.IsNullOrEmpty(Source.Html))
                        SetSplash(AppResources.Warning, loyaltyException.Message);
                    else
                        _viewNavigation.DisplayAlert(AppResources.Warning, loyaltyException.Message, AppResources.Ok);
                    break;
                default:
                    if (Source == null || string.IsNullOrEmpty(Source.Html))
                        SetSplash(AppResources.Warning, AppResources.DataReceiveError);
                    else
                        _viewNavigation.DisplayAlert(AppResources.Warning, AppResources.DataReceiveError, AppResources.Ok);
                    break;
            }
        }
    }
}
