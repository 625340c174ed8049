/*
 * Maps the main page's selected view model to a newly built content view. SelectView tests the
 * item against a fixed chain of view model types and constructs the matching view, passing the
 * bound MainPage to the views whose constructors take it. Because it is a TemplatedViewSelector,
 * it can be declared in XAML as a markup extension with MainPage bound there. Each call builds a
 * new view, and nothing is cached.
 */
using Loyalty.Mobile.ViewModels;
using Loyalty.Mobile.ViewModels.Agreements;
using Loyalty.Mobile.ViewModels.Buys;
using Loyalty.Mobile.ViewModels.CardActivities;
using Loyalty.Mobile.ViewModels.Profile;
using Loyalty.Mobile.ViewModels.Stores;
using Loyalty.Mobile.ViewModels.TabbedViewModels;
using Xamarin.Forms;

namespace Loyalty.Mobile.Views.Selectors
{
    public class MainPageSelectedItemViewSelector : TemplatedViewSelector
    {
        /// <summary>
        /// One-way bindable property for the hosting page. It is read only when SelectView runs, so
        /// views that take it receive null if it is still unbound at that moment.
        /// </summary>
        public static readonly BindableProperty MainPageProperty =
            BindableProperty.Create("MainPage", typeof(Page),
                typeof(MainPageSelectedItemViewSelector), null, BindingMode.OneWay);

        public Page MainPage
        {
            get => (Page)GetValue(MainPageProperty);
            set => SetValue(MainPageProperty, value);
        }

        /// <summary>
        /// The first matching check wins, so a view model type that derives from another listed
        /// type must be tested before its base type.
        /// </summary>
        public override View SelectView(object item)
        {
            // Home returns an input-transparent empty view, so this area does not intercept
            // touches.
            if (item is HomeTabbedViewModel || item is HomeViewModel)
            {
                return new EmptyView {InputTransparent = true};
            }
            if (item is GiftTabbedViewModel)
            {
                return new GiftView();
            }
            if (item is MainCardTabbedViewModel)
            {
                // MainCardView, PushNotificationView and BarcodeView are the views constructed
                // with the MainPage reference.
                return new MainCardView(MainPage);
            }
            if (item is LocationTabbedViewModel)
            {
                return new LocationView();
            }
            if (item is FavoriteItemTabbedViewModel)
            {
                return new FavoriteCategoriesView();
            }
            if (item is CouponTabbedViewModel)
            {
                return new CouponsView();
            }
            if (item is WishListTabbedViewModel)
            {
                return new WishListView();
            }
            if (item is AboutTabbedViewModel)
            {
                return new AboutView();
            }
            if (item is SettingsTabbedViewModel)
            {
                return new SettingsView();
            }
            // The tabbed and plain settings view models both map to SettingsView; several other
            // pairs below likewise share one view.
            if (item is SettingsViewModel)
            {
                return new SettingsView();
            }
            if (item is CardTabbedViewModel)
            {
                return new CardsView();
            }
            if (item is InfoTabbedViewModel || item is InfoViewModel)
            {
                return new InfoView();
            }
            if (item is StoreViewModel)
            {
                return new StoreView();
            }
            if (item is NotificationsViewModel)
            {
                return new NotificationsView();
            }
            if (item is BuysHistoryViewModel)
            {
                return new BuysHistoryView();
            }
            if (item is ProfileRegistrationViewModel || item is ProfileTabbedViewModel)
            {
                return new ProfileView();
            }
            if (item is ApplicationUpdateViewModel)
            {
                return new ApplicationUpdateView();
            }
            // A DeleteAccountPropertyViewModel is routed to the login view as well.
            if (item is LoginTabbedViewModel || item is DeleteAccountPropertyViewModel)
            {
                return new LoginView();
            }
            if (item is VerificationCodeViewModel)
            {
                return new VerificationCodeView();
            }
            if (item is CardActivityCommonViewModel)
            {
                return new CardActivityView();
            }
            if (item is PhysicalCardCommonViewModel)
            {
                return new PhysicalCardView();
            }
            if (item is PushNotificationViewModel)
            {
                return new PushNotificationView(MainPage);
            }
            // Privacy policy, license and terms of use all render in the same updatable web view.
            if (item is ConfidentialPolicyViewModel || item is LicenseViewModel || item is TermsOfUseViewModel)
            {
                return new UpdatableWebView();
            }
            if (item is BindCardCommonViewModel)
            {
                return new CheckPhysicalCardPinCodeView();
            }
            if (item is ChangePasswordViewModel)
            {
                return new ChangePasswordView();
            }
            if (item is BarcodeViewModel)
            {
                return new BarcodeView(MainPage);
            }
            if (item is BuyViewModel)
            {
                return new BuyView();
            }
            if (item is ReturnViewModel)
            {
                return new ReturnView();
            }
            if (item is PricecheckerTabbedViewModel || item is PricecheckerViewModel)
            {
                return new PricecheckerView();
            }
            if (item is FeedbackTabbedViewModel)
            {
                return new FeedbackView();
            }

            // Unlisted types and null produce no view, so callers must handle a null result.
            return null;
        }
    }
}
