/*
 * Card management screen titled from the app resources. It adds a back command to the inherited
 * card management behaviour, and that command pops one level off the navigation stack. It keeps
 * its own reference to the navigation service for that purpose.
 */
using Plugin.Settings.Abstractions;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Loyalty.Mobile.Providers;
using Loyalty.Mobile.Resources;
using Loyalty.Mobile.Services;
using Loyalty.Mobile.Services.Abstract;
using Loyalty.Mobile.Views.Infrastructure;
using Xamarin.Forms;

namespace Loyalty.Mobile.ViewModels.TabbedViewModels
{
    public class SettingsViewModel : CardManagementViewModel
    {
        protected IViewNavigation _viewNavigation;
        public ICommand GoBackCommand { get; }
        public string Title { get; }

        public SettingsViewModel(
            IViewNavigation viewNavigation,
            ICustomerProvider customerProvider,
            ISettingsUpdateService settingsUpdateService,
            CardUpdateService cardUpdateService)
            : base(viewNavigation, customerProvider, settingsUpdateService, cardUpdateService)
        {
            _viewNavigation = viewNavigation;
            Title = AppResources.CardManagement;
            // The command parameter is passed through but ignored; the handler always goes back
            // exactly one page.
            GoBackCommand = new Command(async (b) => await GoBackCommandHandlerAsync(b).ConfigureAwait(false));
        }

        private Task GoBackCommandHandlerAsync(object b)
            => _viewNavigation.BackwardAsync(1);
    }
}
