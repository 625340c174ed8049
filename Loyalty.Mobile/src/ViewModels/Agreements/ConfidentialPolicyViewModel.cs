/*
 * Shows the confidential policy page from a fixed resource URL and tracks whether that URL's host
 * can be reached. The constructor sets the web source and starts a background reachability probe.
 * The command handler reruns the same probe, then either shows a warning or navigates to this
 * page's view. SetReachableAsync is the step both paths share: it updates IsReachable and returns
 * an empty string on success or a localized error message.
 */
using System;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Loyalty.Mobile.Providers;
using Loyalty.Mobile.Resources;
using Loyalty.Mobile.ViewModels.Abstract;
using Loyalty.Mobile.ViewModels.Extensions;
using Loyalty.Mobile.Views.Infrastructure;
using Xamarin.Forms;

namespace Loyalty.Mobile.ViewModels.Agreements
{
    public class ConfidentialPolicyViewModel : WebNavigatableProperty
    {
        public ICustomerProvider CustomerProvider { get; private set; }

        public override bool IsPullToRefreshEnabled { get; } = false;
        public string Title { get; }

        public ConfidentialPolicyViewModel(IViewNavigation viewNavigation, ICustomerProvider customerProvider)
            : base(viewNavigation)
        {
            Title = AppResources.ConfidentialPolicy;
            CustomerProvider = customerProvider;
            Source = new UrlWebViewSource() 
            { Url = AppResources.ConfidentialPolicyUrl };
            // Started without being awaited, so construction finishes before the probe does.
            InitIsReachable().SuppressWarning();
        }

        /// <summary>
        /// Проверка наличия ссылки в фоновом потоке
        /// </summary>
        async Task InitIsReachable()
        {
            // Exchange returns the previous flag value, so a 1 means another probe holds the flag
            // and this call returns without probing.
            if (Interlocked.Exchange(ref _concurrentBlocker, 1) == 1)
                return;
            await SetReachableAsync();
            Interlocked.Exchange(ref _concurrentBlocker, 0);
        }

        protected async override Task CommandHandlerAsync(object obj)
        {
            var updateErrorMessage = await SetReachableAsync();
            // A non-empty message means the device is offline or the host is unreachable, and the
            // alert takes the place of navigation.
            if (!string.IsNullOrEmpty(updateErrorMessage))
            {
                _viewNavigation.DisplayAlert(AppResources.Warning, updateErrorMessage, AppResources.Ok);
                return;
            }
            await _viewNavigation.NavigateOverAsync<ConfidentialPolicyViewModel>().ConfigureAwait(false);
        }

        /// <summary>
        /// Проверка доступности ссылки
        /// </summary>
        protected override async Task<string> SetReachableAsync()
        {
            if (!_connectivity.IsConnected)
            {
                IsReachable = false;
                return AppResources.InternetConnectionIsLost;
            }

            // When the host-name pattern finds no match in the URL, no network probe is made and
            // the page is marked unreachable.
            var match = Regex.Match(AppResources.ConfidentialPolicyUrl, Constants.cHostNamePattern);
            IsReachable = match.Success ? await _connectivity.IsRemoteReachable(match.Value) : false;
            return IsReachable ? string.Empty : AppResources.RegistrationServiceIsUnavailable;
        }
    }
}
