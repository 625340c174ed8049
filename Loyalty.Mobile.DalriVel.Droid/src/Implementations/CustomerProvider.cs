/*
 * Supplies fixed settings for this customer build through ICustomerProvider: colors, phone number
 * layout, culture, feature switches and templates. Every value is set at construction and never
 * changes afterwards. The constructor loads only the app-update template, from
 * TemplatesResourceDictionary. The other templates and the view action return null. Getter-only
 * properties without an initializer also stay null.
 */
using Loyalty.Mobile.Enums;
using Loyalty.Mobile.DalriVel.Droid.Views;
using Loyalty.Mobile.Providers;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Loyalty.Mobile.DalriVel.Droid.Implementations
{
    public class CustomerProvider : ICustomerProvider
    {
        public CustomerProvider()
        {
            // A new dictionary is built for each provider. The cast requires the
            // "AppUpdateTemplate" entry to be a ControlTemplate.
            var templatesDictionary = new TemplatesResourceDictionary();
            AppUpdateTemplate = (ControlTemplate)templatesDictionary["AppUpdateTemplate"];
        }

        public string ApplicationId { get; } = "Demo_Company";
        public Color ToolbarColor { get; } = Color.FromHex("62ae2d");

        /// <summary>
        /// An eight-digit hex value has a leading alpha pair, and the rest matches ToolbarColor, so
        /// this is a translucent form of the toolbar green.
        /// </summary>
        public Color ToolbarColorSelectedItemBackgroundColor { get; } = Color.FromHex("1A62ae2d");

        public Color ToolbarTextColor { get; } = Color.White;

        public Color DetailPageTitleColor { get; } = Color.White;

        public Color ActivityIndicatorColor { get; } = Color.Black;

        public bool IsDetailPageSplashBackgroundColorApplyable { get; } = true;

        /// <summary>
        /// Together with the next five properties this describes the phone layout: country code 7,
        /// a three-digit area code, a seven-digit number, the "+" prefix, and digits grouped in
        /// twos separated by a space.
        /// </summary>
        public int PhoneCountryCode { get; } = 7;

        public int PhoneAreaCodeLength { get; } = 3;

        public int PhoneNumberLength { get; } = 7;

        public string PhoneNumberPrefix { get; } = "+";

        public string PhoneNumberDigitsSeparator { get; } = " ";

        public int PhoneNumberGroupLength { get; } = 2;

        /// <summary>
        /// LocalizationService builds its CultureInfo from this name, so it must be a culture .NET
        /// recognizes.
        /// </summary>
        public string Culture { get; } = "ru-RU";

        public string FcmSenderId { get; } = "YOUR_FCM_SENDER_ID";

        public int VerificationCodeFreezTime { get; } = 1;

        public string ImagePath { get; } = string.Empty;

        public bool ShouldDisplayCodePageFirstly { get; } = true;

        public string SupportDescription { get; } = string.Empty;

        public CodeFormat CodeFormat { get; } = Enums.CodeFormat.QR;

        public bool IsCopyrightVisible { get; } = true;

        public bool IsPromocodeVisible { get; } = true;

        public bool AreBonusesApplyed { get; } = true;

        /// <summary>
        /// Nullable, but set to full opacity here.
        /// </summary>
        public double? DetailPageSplashOpacity { get; } = 1;

        public bool IsSplashCardCommentApplyable { get; } = true;

        public bool StoreLocationFilterEnabled { get; } = true;

        public bool ShouldRedirectHttpRequestsToNativeWebBrowser { get; } = true;

        public bool IsProfileSmsAndEmailSubscriptionEnabled { get; } = true;

        public bool IsHideBonusesHistoryOperations { get; } = true;

        /// <summary>
        /// This and the other expression-bodied members return the same constant on every read,
        /// null for the templates and the view action.
        /// </summary>
        public ControlTemplate SplashScreenTemplate => null;

        public ControlTemplate PageWithCodeTemplate => null;

        public ControlTemplate CardBackgroundTemplate => null;

        public System.Action<ContentView> CardBackgroundContentViewAction => null;

        public ControlTemplate CardDescriptionTemplate => null;

        public Mobile.ViewModels.Abstract.IIndicatorDescriptionContextCreator IndicatorDescriptionContextCreator => null;

        public double TopPadding => 0;

        public bool ShouldUseCardNumberInCode => false;

        /// <summary>
        /// This and the other getter-only properties without an initializer are never assigned, so
        /// they stay null.
        /// </summary>
        public string CouponItemTitle { get; }

        public string MailingTitle { get; }

        public string FavoriteItemTitle { get; }

        public string FavoriteItemWrapTitle { get; }

        public string CouponsSplashHeader { get; }

        public string FavoriteItemSplashHeader { get; }

        public string MainPageTitle { get; }

        public string ShowBarcodeForCard { get; }

        public bool IsSecondNameAndLastNameVisible => false;

        public string OneTimeCodeBarcodeUsing { get; }

        public bool ShouldCacheOneTimeCode => false;

        public string PasswordDescription { get; }

        public string FavoriteCategoriesSimpleUnits { get; }

        public string FavoriteCategoriesUnits { get; }

        public string FavoriteCategoriesOfUnit { get; }

        public string FavoriteCategoriesOfUnits { get; }

        public string ChooseYourFavoriteCategory { get; }

        public string ApplicationCountryAllocation { get; }

        public ControlTemplate IndicatorDescriptionTemplate { get; }

        /// <summary>
        /// Set once in the constructor, not by an initializer.
        /// </summary>
        public ControlTemplate AppUpdateTemplate { get; }

        public string BuysHistoryPageTitle { get; }
    }
}
