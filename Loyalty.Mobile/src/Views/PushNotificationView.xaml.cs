/*
 * Holds a web view and a command that navigates back one step and then turns the main page's
 * toolbar back on. The second constructor runs the first, then keeps the page it is given so the
 * command can reach that page's view model. Dispose clears the command binding and the web view
 * before the base cleanup.
 */
using System;
using System.Windows.Input;
using Loyalty.Mobile.ViewModels;
using Loyalty.Mobile.Views.Infrastructure;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Loyalty.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PushNotificationView
    {
        public static readonly BindableProperty ShowMainViewCommandProperty =
            BindableProperty.Create(nameof(ShowMainViewCommand), typeof(ICommand), typeof(PushNotificationView),
                default(ICommand));
        
        /// <summary>
        /// Stays null with the parameterless constructor, or when the given page is not a MainPage.
        /// The command then only navigates back.
        /// </summary>
        private MainPage _mainPage;
        
        public ICommand ShowMainViewCommand
        {
            get => (ICommand)GetValue(ShowMainViewCommandProperty);
            set => SetValue(ShowMainViewCommandProperty, value);
        }

        public PushNotificationView()
        {
            InitializeComponent();

            SetValue(ShowMainViewCommandProperty, new Command(async x =>
            {
                await ViewNavigation.Instance.BackwardAsync();

                // Runs only after the backward navigation has completed.
                if (_mainPage?.BindingContext is MainViewModel viewModel)
                {
                    viewModel.IsToolbarVisible = true;
                }
            }));
        }

        public PushNotificationView(Page mainPage) : this()
        {
            _mainPage = mainPage as MainPage;
        }

        public override void Dispose()
        {
            RemoveBinding(ShowMainViewCommandProperty);
            CustomWebView.Dispose();

            base.Dispose();
        }
    }
}
