/*
 * Declares the asynchronous remote calls the app relies on: card verification and binding,
 * bonuses, cards, notifications, profile properties, cheques, stores, settings, registration,
 * passwords, price checks, feedback and reports. The interface holds no state, so each call is
 * handed its credentials. Most take a loyalty URL, loyalty token and company id, while the
 * registration, counter, build and terms calls take an application version and sometimes a server
 * token instead. Nearly all end with an optional CancellationToken. SendMessagingToken,
 * CheckAliveAsync and CheckPriceAsync take none, and EvaluateProductAsync and GetReportAsync
 * require one.
 */
using Loyalty.Mobile.Services.DTOs;
using Loyalty.Mobile.Models.CaptchaModel;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Loyalty.Mobile.Services.Abstract
{
    public interface IRemoteDataService
    {
        /// <summary>
        /// The virtual-card pair needs no card number: the check returns a CardVerificationDTO and
        /// the binding-agreement call returns nothing.
        /// </summary>
        Task<CardVerificationDTO> GetVirtualCardVerificationAsync(string loyaltyUrl, string loyaltyToken, string companyId, CancellationToken token = default);

        Task SetVirtualCardBindingAgreementAsync(string loyaltyUrl, string loyaltyToken, string companyId, CancellationToken token = default);

        /// <summary>
        /// Physical-card calls put the card number first. Unlike the virtual pair, setting the
        /// binding agreement here also returns a CardVerificationDTO, while checking a verification
        /// value returns no result.
        /// </summary>
        Task<CardVerificationDTO> GetPhysicalCardVerificationAsync(string cardNumber, string loyaltyUrl, string loyaltyToken, string companyId, CancellationToken token = default);

        Task<CardVerificationDTO> SetPhysicalCardBindingAgreementAsync(string cardNumber, string loyaltyUrl, string loyaltyToken, string companyId, CancellationToken token = default);

        Task CheckPhysicalCardVerificationValueAsync(string cardNumber, string verificationValue, string loyaltyUrl, string loyaltyToken, string companyId, CancellationToken token = default);

        Task<string> GetAboutLoyaltyProgramm(string loyaltyUrl, string loyaltyToken, string companyId, CancellationToken token = default);

        Task<IEnumerable<PromotionProgramOfferDTO>> GetOffers(string loyaltyUrl, string loyaltyToken, string companyId, CancellationToken token = default);

        Task<IEnumerable<PointDTO>> GetPoints(string loyaltyUrl, string loyaltyToken, string companyId, CancellationToken token = default);

        /// <summary>
        /// Bonuses are read two ways: GetBonusGroupsAsync pages with skip and take plus a date
        /// range, and GetBonusesForPeriodAsync takes only the range. Every paging and date argument
        /// is nullable, so a caller may pass null for any of them.
        /// </summary>
        Task<IEnumerable<BonusDTO>> GetBonusGroupsAsync(int? skip, int? take, DateTime? from, DateTime? to, string loyaltyUrl, string loyaltyToken, string companyId, CancellationToken token = default);
        Task<IEnumerable<BonusDTO>> GetBonusesForPeriodAsync(DateTime? fromDate, DateTime? toDate, string loyaltyUrl, string loyaltyToken, string companyId, CancellationToken token = default);

        /// <summary>
        /// GetCards lists cards; BlockCard names its target by card number, placed first, and
        /// returns no result.
        /// </summary>
        Task<IEnumerable<CardDTO>> GetCards(string loyaltyUrl, string loyaltyToken, string companyId, CancellationToken token = default);
        Task BlockCard(string cardNumber, string loyaltyUrl, string loyaltyToken, string companyId, CancellationToken token = default);
        
        Task<IndicatorDTO> GetIndicator(string loyaltyUrl, string loyaltyToken, string companyId, CancellationToken token = default);
        Task<IEnumerable<BurningBonusDTO>> GetBurningBonuses(string loyaltyUrl, string loyaltyToken, string companyId, CancellationToken token = default);

        Task<IEnumerable<CouponDTO>> GetCoupons(string loyaltyUrl, string loyaltyToken, string companyId, CancellationToken token = default);

        /// <summary>
        /// Notifications are named differently per call: content by an id after the company id, the
        /// full notification by an objectId, deletion by a collection of ids, and read status by
        /// one notificationId.
        /// </summary>
        Task<IEnumerable<NotificationRefDTO>> GetNotifications(string loyaltyUrl, string loyaltyToken, string companyId, CancellationToken token = default);
        Task<NotificationContentDTO> GetNotificationContent(string loyaltyUrl, string loyaltyToken, string companyId, long id, CancellationToken token = default);
        Task<NotificationDTO> GetNotification(string loyaltyUrl, string loyaltyToken, string companyId, long objectId, CancellationToken token = default);
        Task DeleteNotification(IEnumerable<long> ids, string loyaltyUrl, string loyaltyToken, string companyId, CancellationToken token = default);
        Task SetNotificationsReadStatus(long notificationId, string loyaltyUrl, string loyaltyToken, string companyId, CancellationToken token = default);

        /// <summary>
        /// GetLocality is keyed by an area id. SaveProfileProperties uploads UploadingPropertyDTO
        /// items, the same type registration sends.
        /// </summary>
        Task<IEnumerable<PropertyDTO>> GetProfileProperties(string loyaltyUrl, string loyaltyToken, string companyId, CancellationToken token = default);
        Task<IEnumerable<LocalityDTO>> GetLocality(long areaId, string loyaltyUrl, string loyaltyToken, string companyId, CancellationToken token = default);
        Task SaveProfileProperties(IEnumerable<UploadingPropertyDTO> properties, string loyaltyUrl, string loyaltyToken, string companyId, CancellationToken token = default);

        /// <summary>
        /// Cheque groups and periods mirror the bonus pair, with an extra nullable card id in
        /// front.
        /// </summary>
        Task<IEnumerable<ModernChequeRefDTO>> GetChequeGroupsAsync(long? cardId, int? skip, int? take,
            DateTime? from, DateTime? to, string loyaltyUrl, string loyaltyToken, string companyId, CancellationToken token = default);
        Task<IEnumerable<ModernChequeRefDTO>> GetChequesForPeriodAsync(long? cardId, DateTime? fromDate, DateTime? toDate,
            string loyaltyUrl, string loyaltyToken, string companyId, CancellationToken token = default);
        Task<ChequeDTO> GetCheque(long chequeId, string loyaltyUrl, string loyaltyToken, string companyId, CancellationToken token = default);

        /// <summary>
        /// The four store queries share the leading withAddress flag and differ only in scope: all
        /// stores, the user's location, an area id, or a locality id.
        /// </summary>
        Task<IEnumerable<StoreDTO>> GetAllStoresAsync(bool withAddress, string loyaltyUrl, string loyaltyToken, string companyId, CancellationToken token = default);
        Task<IEnumerable<StoreDTO>> GetStoresByUserLocationAsync(bool withAddress, string loyaltyUrl, string loyaltyToken, string companyId, CancellationToken token = default);
        Task<IEnumerable<StoreDTO>> GetStoresByAreaAsync(bool withAddress, long areaId, string loyaltyUrl, string loyaltyToken, string companyId, CancellationToken token = default);
        Task<IEnumerable<StoreDTO>> GetStoresByLocalityAsync(bool withAddress, long localityId, string loyaltyUrl, string loyaltyToken, string companyId, CancellationToken token = default);
        Task<IEnumerable<StorePropertyDTO>> GetStoreProperties(long storeId, string loyaltyUrl, string loyaltyToken, string companyId, CancellationToken token = default);

        /// <summary>
        /// Counter upload and the two build calls below take a server token and application version
        /// instead of the loyalty URL and token.
        /// </summary>
        Task UploadCounters(string serverMpToken, string applicationVersion, CountersDTO counters, string companyId, CancellationToken token = default);

        Task<string> GetActualLoyaltyUrl(string serverMpToken, string applicationVersion, string companyId, CancellationToken token = default);
        Task<bool> GetUpToDateBuildInfo(string serverMpToken, string applicationVersion, string companyId, CancellationToken token = default);

        Task<SettingsDTO> GetSettingsAsync(string loyaltyUrl, string loyaltyToken, string companyId, CancellationToken token = default);

        Task<FavoriteCategoriesDTO> GetCategoriesAsync(string loyaltyUrl, string loyaltyToken, string companyId, CancellationToken token = default);
        Task SaveCategories(IEnumerable<long> categories, string loyaltyUrl, string loyaltyToken, string companyId, CancellationToken token = default);

        /// <summary>
        /// Terms of use and captcha configuration need only the application version and company id,
        /// with no token of any kind.
        /// </summary>
        Task<string> GetTermsOfUse(string applicationVersion, string companyId, CancellationToken token = default);
        Task<CaptchaModel> UseCaptchaConfig(string applicationVersion, string companyId, CancellationToken token = default);

        /// <summary>
        /// CheckVerificationCode takes the phone number again alongside the code, so the caller
        /// must keep the number between the two calls.
        /// </summary>
        Task<VerificationCodeDTO> CheckPhoneNumber(string phoneNumber, string applicationVersion, string companyId, CancellationToken token = default);
        Task<VerificationCodeInfoDTO> CheckVerificationCode(string phoneNumber, string verifyingCode, string applicationVersion, string companyId, CancellationToken token = default);

        /// <summary>
        /// Registration sends a server token and a separate loyalty registration token, a promotion
        /// code and the profile properties, and returns a SuccessRegistrationDTO.
        /// </summary>
        Task<SuccessRegistrationDTO> UploadRegistrationProperties(string serverMpToken, string loyaltyRegistrationToken,
            string promotionCode, string applicationVersion, IEnumerable<UploadingPropertyDTO> properties, string companyId, CancellationToken token = default);
        Task SendMessagingToken(string serverMpToken, string hardwareSerial, string platformType, string messagingToken, string companyId);

        /// <summary>
        /// Here the card number comes last, after the company id, unlike the card calls above that
        /// place it first.
        /// </summary>
        Task<OneTimeCodeDTO> GetOneTimeCode(string loyaltyUrl, string loyaltyToken, string companyId, string cardNumber, CancellationToken token = default);

        /// <summary>
        /// The password calls are a code request, a code check (CheckPasswordVerificationCodeAsync
        /// below) returning a PasswordDescriptionDto, and the update, which takes an authorization
        /// token besides the loyalty token.
        /// </summary>
        Task<VerificationCodeDTO> GetPasswordVerificationCodeAsync(string loyaltyUrl, string loyaltyToken, string companyId, CancellationToken token = default);
        Task UpdatePasswordAsync(string password, string authorizationToken, string loyaltyUrl, string loyaltyToken, string companyId, CancellationToken token = default);

        Task<IEnumerable<AreaDTO>> GetAreas(string loyaltyUrl, string loyaltyToken, string companyId, CancellationToken token = default);
        Task<PasswordDescriptionDto> CheckPasswordVerificationCodeAsync(string verificationCode, string loyaltyUrl, string loyaltyToken, string companyId, CancellationToken token = default);

        Task SetPushNotificationReceivedStatus(string id, string loyaltyUrl, string loyaltyToken, string companyId, CancellationToken token = default);

        /// <summary>
        /// Needs only an endpoint address, with no credentials or company id.
        /// </summary>
        Task<bool> CheckAliveAsync(string endpointAddress);

        /// <summary>
        /// Takes a store uid string and an item code after the credentials.
        /// </summary>
        Task<PricecheckerResultDTO> CheckPriceAsync(string loyaltyUrl, string loyaltyToken, string companyId, string storeUid, string itemCode);

        Task<IEnumerable<FeedbackReasonDTO>> GetFeedbackReasonsAsync(string loyaltyUrl, string loyaltyToken, string companyId, CancellationToken token = default);
        Task UploadFeedbackAsync(string loyaltyUrl, string loyaltyToken, string companyId, FeedbackDTO feedback, CancellationToken token = default);

        /// <summary>
        /// The evaluation and the low-evaluation reason are bytes, so each lies in 0 to 255. The
        /// CancellationToken has no default and must be passed.
        /// </summary>
        Task EvaluateProductAsync(string loyaltyUrl, string loyaltyToken, string companyId, 
            long chequeId, long productId, byte evaluation, byte lowEvaluationReason, string commentt, CancellationToken cancellationToken);

        /// <summary>
        /// The CancellationToken comes before the date range, so it cannot default. The nullable
        /// discount card id may be null.
        /// </summary>
        Task<ReportDTO> GetReportAsync(string loyaltyUrl, string loyaltyToken, string companyId, CancellationToken cancellationToken, DateTime from, DateTime to, long? discountCardId);

        Task<CardActivityDTO> GetCardActivityAsync(string loyaltyUrl, string loyaltyToken, string companyId, CancellationToken token = default);
    }
}
