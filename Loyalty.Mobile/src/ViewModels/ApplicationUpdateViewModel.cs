/*
 * Backs an application update prompt with two commands. One asks the latest-version service to
 * open the market for the customer's country allocation and then goes to the home view. The other
 * goes home straight away.
 */
using Loyalty.Mobile.Providers;
using Loyalty.Mobile.Services.Abstract;
using Loyalty.Mobile.ViewModels.Abstract;
using Loyalty.Mobile.Views.Infrastructure;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace Loyalty.Mobile.ViewModels
{
    public class ApplicationUpdateViewModel : BindableBaseViewModel
    {
        private ILatestVersionService _latestVersionService;
        private IViewNavigation _viewNavigation;
        public ICommand GoToApplicationShopCommand { get; }
        public ICommand CancelUpdateCommand { get; }

        public ICustomerProvider CustomerProvider { get; }

        public ApplicationUpdateViewModel(IViewNavigation viewNavigation, ILatestVersionService latestVersionService, ICustomerProvider customerProvider)
        {
            _latestVersionService = latestVersionService;
            _viewNavigation = viewNavigation;
            CustomerProvider = customerProvider;
            GoToApplicationShopCommand = new Command(async (parameter) => await GoToApplicationShopCommandHandlerAsync(parameter).ConfigureAwait(continueOnCapturedContext: false));
            CancelUpdateCommand = new Command(CancelUpdateCommandHandler);
        }

        protected virtual async Task GoToApplicationShopCommandHandlerAsync( object b)
        {
            // A true result, meaning the redirect went ahead, adds a two-second wait before
            // navigating home. A false result navigates at once.
            if (await _latestVersionService.RedirectToMarketAsync(CustomerProvider.ApplicationCountryAllocation))
            {
                await Task.Delay(TimeSpan.FromSeconds(2));
            }
            _viewNavigation.Navigate<HomeViewModel>();
        }

        protected virtual void CancelUpdateCommandHandler(object b)
        {
            _viewNavigation.Navigate<HomeViewModel>();
        }


    }
}
