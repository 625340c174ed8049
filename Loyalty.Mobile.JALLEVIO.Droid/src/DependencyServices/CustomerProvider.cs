/*
 * Supplies this build's brand, phone, culture, code and screen settings to shared code through the
 * ICustomerProvider contract, registered with the Xamarin.Forms dependency service. All members
 * are read-only. Most return fixed literals, while get-only properties without an initializer keep
 * their defaults for the life of the instance. Construction creates the indicator context creator
 * and loads the app-update template from TemplatesResourceDictionary, and sets no other template.
 */
using Loyalty.Mobile.Enums;
using Loyalty.Mobile.JALLEVIO.Droid.Views;
using Loyalty.Mobile.Providers;
using Loyalty.Mobile.ViewModels.Abstract;
using Loyalty.Mobile.ViewModels.IndicatorViewModels;
using Loyalty.Mobile.Views;
using Xamarin.Forms;

[assembly: Xamarin.Forms.Dependency(typeof(Loyalty.Mobile.JALLEVIO.Droid.DependencyServices.CustomerProvider))]
namespace Loyalty.Mobile.JALLEVIO.Droid.DependencyServices
{
    public class CustomerProvider : ICustomerProvider
    {
        #region -- ICustomerProvider implementation --

        #region --ColorSettings--

        /// <summary>
        /// Brand settings for this app build; unset getters return null, false or 0.
        /// </summary>
        public string ApplicationId => "brightleaf";

        public string SiteKey => "";

        /// <summary>
        /// FromHex accepts six digits without a leading # and reads them as opaque RGB. The same
        /// magenta is reused for the detail title and the activity indicator.
        /// </summary>
        public Color ToolbarColor => Color.FromHex("cd007b");// color for header button

        public Color ToolbarColorSelectedItemBackgroundColor => Color.FromHex("ffe7f3");// color for main fill in subscription and profile page

        public Color ToolbarTextColor => Color.White;// color for header text

        public Color DetailPageTitleColor => Color.FromHex("cd007b");

        public Color ActivityIndicatorColor => Color.FromHex("cd007b"); // color for activity indicator

        public bool IsDetailPageSplashBackgroundColorApplyable => true;

        #endregion

        /// <summary>
        /// Created once together with the provider instance, and the same object is returned on
        /// every read.
        /// </summary>
        public IIndicatorDescriptionContextCreator IndicatorDescriptionContextCreator { get; } = new BonusIndicatorDescriptionContextCreator();

        /// <summary>
        /// Shown to users in Russian; the Culture value below sets the app culture to ru-RU.
        /// </summary>
        public string BonusIndicatorDescription => "Бонусные баллы";

        public ControlTemplate SplashScreenTemplate { get; }

        //phone numbers settings
        public int PhoneCountryCode => 998;

        /// <summary>
        /// Together these describe the phone-number shape: country code 998, a 2-digit area code
        /// and a 7-digit number, with digits grouped in twos and separated by a space.
        /// </summary>
        public int PhoneAreaCodeLength => 2;

        public int PhoneNumberLength => 7;

        public string PhoneNumberPrefix => "+";

        public string PhoneNumberDigitsSeparator => " ";

        public int PhoneNumberGroupLength => 2;

        // culture
        public string Culture => "ru-RU";

        // firebase
        public string FcmSenderId => "YOUR_FCM_SENDER_ID";

        public int VerificationCodeFreezTime => 1;

        public string ImagePath => string.Empty;

        /// <summary>
        /// The card code page opens first.
        /// </summary>
        public bool ShouldDisplayCodePageFirstly => true;

        /// <summary>
        /// Member cards are drawn as Code128.
        /// </summary>
        public CodeFormat CodeFormat => CodeFormat.CODE_128;

        /// <summary>
        /// Russian for "BRIGHTLEAF CARD", kept in capitals.
        /// </summary>
        public string MainPageTitle => "КАРТА BRIGHTLEAF";

        /// <summary>
        /// Russian for "PRESENT CARD".
        /// </summary>
        public string ShowBarcodeForCard => "ПРЕДЪЯВИТЬ КАРТУ";

        #region --RegestrationSettings--

        public bool IsSecondNameAndLastNameVisible => true;

        public bool IsCopyrightVisible => true;

        #endregion

        #region --CardPageSettings--

        /// <summary>
        /// Russian text asking the user to show the screen to the cashier to receive privileges.
        /// </summary>
        public string OneTimeCodeBarcodeUsing => "Покажите экран кассиру для получения привилегий";

        #endregion

        public ControlTemplate PageWithCodeTemplate { get; }

        public ControlTemplate CardBackgroundTemplate { get; }

        public System.Action<ContentView> CardBackgroundContentViewAction { get; }

        public ControlTemplate CardDescriptionTemplate { get; }

        /// <summary>
        /// There is no initializer, so this stays 0.
        /// </summary>
        public double TopPadding { get; }

        public bool AreBonusesApplyed => true;

        public bool IsSplashCardCommentApplyable => true;

        /// <summary>
        /// A lowercase two-letter country code, consistent with PhoneCountryCode 998, the
        /// international dialling code of Uzbekistan.
        /// </summary>
        public string ApplicationCountryAllocation => "uz";

        public string SupportDescription { get; }

        public bool ShouldUseCardNumberInCode { get; }

        public string CouponItemTitle { get; }

        public string MailingTitle { get; }

        public string FavoriteItemTitle { get; }

        public string FavoriteItemWrapTitle { get; }

        public string CouponsSplashHeader { get; }

        public string FavoriteItemSplashHeader { get; }

        public bool StoreLocationFilterEnabled => true;

        public bool IsPromocodeVisible { get; }

        public bool ShouldCacheOneTimeCode { get; }

        public string PasswordDescription { get; }

        public bool ShouldRedirectHttpRequestsToNativeWebBrowser => true;

        public string FavoriteCategoriesSimpleUnits { get; }

        public string FavoriteCategoriesUnits { get; }

        public string FavoriteCategoriesOfUnit { get; }

        public string FavoriteCategoriesOfUnits { get; }

        public string ChooseYourFavoriteCategory { get; }

        public bool IsProfileSmsAndEmailSubscriptionEnabled => true;

        /// <summary>
        /// Nullable and unset, so it reads null rather than 0.
        /// </summary>
        public double? DetailPageSplashOpacity { get; }

        public bool IsHideBonusesHistoryOperations => true;

        public ControlTemplate IndicatorDescriptionTemplate { get; }

        public ControlTemplate AppUpdateTemplate { get; }

        public string BuysHistoryPageTitle { get; }

        /// <summary>
        /// The update template is the only template loaded; the other template properties stay
        /// null.
        /// </summary>
        public CustomerProvider()
        {
            // A new dictionary is built for each provider instance.
            TemplatesResourceDictionary templates = new TemplatesResourceDictionary();
            // The indexer throws if the key is missing, and the cast throws if the entry is not a
            // ControlTemplate; either would make construction fail.
            AppUpdateTemplate = (ControlTemplate)templates["AppUpdateTemplate"];
        }
        #endregion
    }
}
