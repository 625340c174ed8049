/*
 * Read-only per-customer configuration the shared app reads instead of hard-coding values: colors
 * and control templates for pages, cards and splash screens, phone number formatting sizes and
 * separators, culture and sender Ids, display texts, and on/off flags for features. Every member
 * is a getter, so an implementation fixes these values and callers cannot change them through this
 * interface.
 */
using Loyalty.Mobile.Enums;
using Loyalty.Mobile.ViewModels.Abstract;
using Xamarin.Forms;

namespace Loyalty.Mobile.Providers
{
    public interface ICustomerProvider
    {
        string ApplicationId { get; }

        string SiteKey { get; }

        Color ToolbarColor { get; }

        Color ToolbarTextColor { get; }

        Color DetailPageTitleColor { get; }

        Color ActivityIndicatorColor { get; }

        bool IsDetailPageSplashBackgroundColorApplyable { get; }

        ControlTemplate SplashScreenTemplate { get; }

        ControlTemplate PageWithCodeTemplate { get; }

        ControlTemplate CardBackgroundTemplate { get; }

        /// <summary>
        /// Unlike the templates, this is code run on a ContentView, so a provider can adjust the
        /// card background view directly.
        /// </summary>
        System.Action<ContentView> CardBackgroundContentViewAction { get; }

        ControlTemplate CardDescriptionTemplate { get; }

        IIndicatorDescriptionContextCreator IndicatorDescriptionContextCreator { get; }

        /// <summary>
        /// The phone members give country code, area code length, number length, prefix, separator
        /// and group length as separate values, so formatting code reads each part here.
        /// </summary>
        int PhoneCountryCode { get; }

        int PhoneAreaCodeLength { get; }

        int PhoneNumberLength { get; }

        string PhoneNumberPrefix { get; }

        string PhoneNumberDigitsSeparator { get; }

        int PhoneNumberGroupLength { get; }

        string Culture { get; }

        string FcmSenderId { get; }

        int VerificationCodeFreezTime { get; }

        string ImagePath { get; }

        bool ShouldDisplayCodePageFirstly { get; }

        double TopPadding { get; }

        string SupportDescription { get; }

        bool ShouldUseCardNumberInCode { get; }

        /// <summary>
        /// Chooses the barcode symbology; IBarcodeService exposes the same CodeFormat type.
        /// </summary>
        CodeFormat CodeFormat { get; }

        string CouponItemTitle { get; }

        string FavoriteItemTitle { get; }

        string FavoriteItemWrapTitle { get; }

        string MailingTitle { get; }

        string CouponsSplashHeader { get; }

        string FavoriteItemSplashHeader { get; }

        string MainPageTitle { get; }

        string ShowBarcodeForCard { get; }

        bool IsSecondNameAndLastNameVisible { get; }

        bool IsCopyrightVisible { get; }

        bool IsPromocodeVisible { get; }

        string OneTimeCodeBarcodeUsing { get; }

        bool AreBonusesApplyed { get; }

        bool ShouldCacheOneTimeCode { get; }

        string PasswordDescription { get; }

        string FavoriteCategoriesSimpleUnits { get; }

        string FavoriteCategoriesUnits { get; }

        string FavoriteCategoriesOfUnit { get; }

        string FavoriteCategoriesOfUnits { get; }

        string ChooseYourFavoriteCategory { get; }

        /// <summary>
        /// Nullable, so a provider can leave the opacity unset rather than give a number.
        /// </summary>
        double? DetailPageSplashOpacity { get; }

        bool IsSplashCardCommentApplyable { get; }

        string ApplicationCountryAllocation { get; }

        bool StoreLocationFilterEnabled { get; }

        bool ShouldRedirectHttpRequestsToNativeWebBrowser { get; }

        bool IsProfileSmsAndEmailSubscriptionEnabled { get; }

        bool IsHideBonusesHistoryOperations { get; }

        ControlTemplate IndicatorDescriptionTemplate { get; }

        ControlTemplate AppUpdateTemplate { get; }

        string BuysHistoryPageTitle { get; }

        string BonusIndicatorDescription { get; }
    }
}
