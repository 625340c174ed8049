/*
 * Wraps each remote call as a lambda that receives an HttpClient and the final URI and issues
 * exactly one GET, POST, PUT or DELETE, so the verb, body and cancellation token stay here while
 * RestClientFuncExtensions decides authorization, query string and result handling. Two servers
 * are addressed: the loyalty server at the caller's loyaltyUrl, authorized with the loyalty token,
 * and the mobile proxy at Constants.cMobileAppServerUrl, reached either without authorization by
 * passing the application version or with the proxy token serverMpToken. Query parameters travel
 * as ordered lists of name and value tuples, and request bodies are JSON from Newtonsoft. The four
 * store lookups share one private helper that differs only by the parameters they pass in.
 */
using Loyalty.Mobile.Models;
using Loyalty.Mobile.Models.CaptchaModel;
using Loyalty.Mobile.Services.Abstract;
using Loyalty.Mobile.Services.DTOs;
using Loyalty.Mobile.ViewModels.Extensions;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Loyalty.Mobile.Services
{
    /// <summary>
    /// Thin client over the loyalty web services and the mobile proxy. Each method builds the query
    /// parameters or JSON body and hands one HTTP call to RestClientFuncExtensions, which supplies
    /// the client and the final URI. Methods that call the loyalty server take its base URL, token
    /// and company id from the caller. Nothing here caches results or retries calls.
    /// </summary>
    public class RemoteDataService : IRemoteDataService
    {
        /// <summary>
        /// Sends a GET with no query parameters, so the only request inputs are the token and
        /// company id handed to WithAuthorization; the physical card methods below add a card
        /// number.
        /// </summary>
        public Task<CardVerificationDTO> GetVirtualCardVerificationAsync(string loyaltyUrl,
            string loyaltyToken,
            string companyId,
            CancellationToken token)
        {
            return RestClientFuncExtensions.WithAuthorization<CardVerificationDTO>((client, uri) => client.GetAsync(uri, token),
                $"{loyaltyUrl}/api/discountCard/getvirtualcardverification",
                loyaltyToken,
                companyId);
        }

        /// <summary>
        /// The call is typed as CardVerificationDTO, but the method returns a plain Task, so
        /// callers can await completion yet never read a value.
        /// </summary>
        public Task SetVirtualCardBindingAgreementAsync(string loyaltyUrl, string loyaltyToken, string companyId, CancellationToken token)
        {
            // The body is empty but still labelled application/json. It is created once before the
            // call, and the lambda captures it rather than building its own.
            var content = new StringContent(string.Empty, Encoding.UTF8, "application/json");

            return RestClientFuncExtensions.WithAuthorization<CardVerificationDTO>((client, uri) => client.PutAsync(uri, content, token),
                $"{loyaltyUrl}/api/discountCard/setvirtualcardbindingagreement",
                loyaltyToken,
                companyId);
        }

        /// <summary>
        /// Identifies the card with the single query parameter "number"; cardNumber is passed
        /// through unchanged, so any formatting must be done by the caller.
        /// </summary>
        public Task<CardVerificationDTO> GetPhysicalCardVerificationAsync(string cardNumber,
            string loyaltyUrl,
            string loyaltyToken,
            string companyId,
            CancellationToken token)
        {
            var parameters = new List<Tuple<string, object>>
            {
                new Tuple<string, object>("number", cardNumber)
            };

            return RestClientFuncExtensions.WithAuthorization<CardVerificationDTO>((client, uri) => client.GetAsync(uri, token),
            $"{loyaltyUrl}/api/discountCard/getphysicalcardverification", loyaltyToken, companyId, parameters);
        }

        /// <summary>
        /// Uses the same "number" parameter as the verification lookup, but as a PUT with an empty
        /// JSON body. Unlike the virtual card agreement method, it hands the typed result back to
        /// the caller.
        /// </summary>
        public Task<CardVerificationDTO> SetPhysicalCardBindingAgreementAsync(string cardNumber,
            string loyaltyUrl,
            string loyaltyToken,
            string companyId,
            CancellationToken token)
        {
            var parameters = new List<Tuple<string, object>>
            {
                new Tuple<string, object>("number", cardNumber)
            };

            var content = new StringContent(string.Empty, Encoding.UTF8, "application/json");

            return RestClientFuncExtensions.WithAuthorization<CardVerificationDTO>(
            (client, uri) => client.PutAsync(uri, content, token),
            $"{loyaltyUrl}/api/discountCard/setphysicalcardbindingagreement", loyaltyToken, companyId, parameters);
        }

        /// <summary>
        /// Both the card number and the verification value go into the query string, under the keys
        /// "number" and "verification-value", while the PUT body stays empty. Because the method
        /// returns a plain Task, only the task's completion reaches the caller.
        /// </summary>
        public Task CheckPhysicalCardVerificationValueAsync(string cardNumber,
            string verificationValue,
            string loyaltyUrl,
            string loyaltyToken,
            string companyId,
            CancellationToken token)
        {
            var parameters = new List<Tuple<string, object>>
            {
                new Tuple<string, object>("number", cardNumber),
                new Tuple<string, object>("verification-value", verificationValue)
            };

            var content = new StringContent(string.Empty, Encoding.UTF8, "application/json");

            return RestClientFuncExtensions.WithAuthorization<CardVerificationDTO>(
            (client, uri) => client.PutAsync(uri, content, token),
            $"{loyaltyUrl}/api/discountCard/checkphysicalcardverificationvalue", loyaltyToken, companyId, parameters);
        }

        /// <summary>
        /// Blocks a card by number through a PUT with an empty body. Here the type argument is
        /// HttpResponseMessage rather than a DTO, and the caller sees only a Task.
        /// </summary>
        public Task BlockCard(string cardNumber, string loyaltyUrl, string loyaltyToken, string companyId, CancellationToken token)
        {
            var parameters = new List<Tuple<string, object>>
            {
                new Tuple<string, object>("number", cardNumber)
            };

            var content = new StringContent(string.Empty, Encoding.UTF8, "application/json");

            return RestClientFuncExtensions.WithAuthorization<HttpResponseMessage>(
                (client, uri) => client.PutAsync(uri, content, token),
                $"{loyaltyUrl}/api/discountCard/blockDiscountCard", loyaltyToken, companyId, parameters);
        }

        /// <summary>
        /// Unauthenticated GET to the proxy's config endpoint. The company id and application
        /// version take the place a token has in the authorized calls.
        /// </summary>
        public Task<CaptchaModel> UseCaptchaConfig(string applicationVersion, string companyId, CancellationToken token)
        {
            return RestClientFuncExtensions.WithoutAuthorization<CaptchaModel>(
              (client, uri) => client.GetAsync(uri, token),
              $"{Constants.cMobileAppServerUrl}/config",
              companyId,
              applicationVersion);
        }

        /// <summary>
        /// First step of phone login on the proxy: an unauthenticated GET carrying the number as
        /// the query parameter "phone", answered with a VerificationCodeDTO.
        /// </summary>
        public Task<VerificationCodeDTO> CheckPhoneNumber(string phoneNumber, string applicationVersion, string companyId,
            CancellationToken token)
        {
            return RestClientFuncExtensions.WithoutAuthorization<VerificationCodeDTO>(
                (client, uri) => client.GetAsync(uri, token),
                $"{Constants.cMobileAppServerUrl}/login",
                companyId,
                applicationVersion,
                new List<Tuple<string, object>>
                {
                    new Tuple<string, object>("phone", phoneNumber)
                });
        }

        /// <summary>
        /// Sends the phone number and the code the user entered as the query parameters "phone" and
        /// "code" of a GET. No state is kept here after CheckPhoneNumber, so the caller must pass
        /// the same phone number again.
        /// </summary>
        public Task<VerificationCodeInfoDTO> CheckVerificationCode(string phoneNumber,
            string verificationCode,
            string applicationVersion,
            string companyId,
            CancellationToken token)
        {
            return RestClientFuncExtensions.WithoutAuthorization<VerificationCodeInfoDTO>(
                        (client, uri) => client.GetAsync(uri, token),
                        $"{Constants.cMobileAppServerUrl}/checkcode",
                        companyId,
                        applicationVersion,
                        new List<Tuple<string, object>>
                        {
                            new Tuple<string, object>("phone", phoneNumber),
                            new Tuple<string, object>("code", verificationCode)
                        });
        }

        /// <summary>
        /// Serializes the ids as a JSON array for the body of the delete request. For example, ids
        /// 5 and 9 become "[5,9]", and an empty sequence becomes "[]".
        /// </summary>
        public Task DeleteNotification(IEnumerable<long> ids,
            string loyaltyUrl,
            string loyaltyToken,
            string companyId,
            CancellationToken token)
        {
            string jsonString = JsonConvert.SerializeObject(ids);

            StringContent content = new StringContent(jsonString, Encoding.UTF8, "application/json");

            // HttpClient.DeleteAsync has no overload that takes content, so the request is built
            // by hand as an HttpRequestMessage with HttpMethod.Delete and sent through SendAsync.
            // This uses the non-generic WithAuthorization overload.
            return RestClientFuncExtensions.WithAuthorization(
                (client, uri) => client.SendAsync(new HttpRequestMessage(HttpMethod.Delete, uri) { Content = content }, token),
                $"{loyaltyUrl}/api/mailing/delete",
                loyaltyToken,
                companyId
                );
        }

        /// <summary>
        /// Requests the program description with string as the result type, so the response is
        /// handed back as text rather than as a DTO.
        /// </summary>
        public Task<string> GetAboutLoyaltyProgramm(string loyaltyUrl, string loyaltyToken, string companyId, CancellationToken token)
        {
            return RestClientFuncExtensions.WithAuthorization<string>(
                (client, uri) => client.GetAsync(uri, token),
                $"{loyaltyUrl}/api/promotionProgram/getAboutProgramText",
                loyaltyToken,
                companyId);
        }

        /// <summary>
        /// Goes to the proxy rather than the loyalty server and authorizes with serverMpToken. This
        /// is how a caller can obtain a loyalty base URL before it can call any of the loyaltyUrl
        /// methods.
        /// </summary>
        public Task<string> GetActualLoyaltyUrl(string serverMpToken, string applicationVersion, string companyId, CancellationToken token)
        {
            return RestClientFuncExtensions.WithAuthorization<string>(
                (client, uri) => client.GetAsync(uri, token),
                $"{Constants.cMobileAppServerUrl}/loyaltyurl",
                serverMpToken,
                companyId);
        }

        /// <summary>
        /// Paged bonus history: skip and take select a page, and from and to narrow the period.
        /// Every one of the four is optional.
        /// </summary>
        public Task<IEnumerable<BonusDTO>> GetBonusGroupsAsync(int? skip,
            int? take,
            DateTime? from,
            DateTime? to,
            string loyaltyUrl,
            string loyaltyToken,
            string companyId,
            CancellationToken token)
        {
            // Null values for skip, take, from and to are still added as entries. How a null entry
            // appears in the URI is up to RestClientFuncExtensions. Dates use the invariant
            // format, so the result does not depend on the device culture, for example "03/15/2024
            // 00:00:00".
            var parameters = new List<Tuple<string, object>>()
            {
                new Tuple<string, object>("skip", skip),
                new Tuple<string, object>("take", take),
                new Tuple<string, object>("dtFrom", Convert.ToString(from, CultureInfo.InvariantCulture)),
                new Tuple<string, object>("dtTo", Convert.ToString(to, CultureInfo.InvariantCulture))
            };

            // Goes to the same getBonus endpoint as GetBonusesForPeriodAsync; the two differ only
            // in whether skip and take are sent.
            return RestClientFuncExtensions.WithAuthorization<IEnumerable<BonusDTO>>(
                (client, uri) => client.GetAsync(uri, token),
                $"{loyaltyUrl}/api/transaction/getBonus",
                loyaltyToken,
                companyId,
                parameters);

        }

        /// <summary>
        /// Period-only variant of the bonus query, with no paging entries. Convert.ToString on a
        /// null nullable date returns an empty string, so a missing bound is sent as an empty value
        /// rather than being left out.
        /// </summary>
        public Task<IEnumerable<BonusDTO>> GetBonusesForPeriodAsync(DateTime? fromDate,
            DateTime? toDate,
            string loyaltyUrl,
            string loyaltyToken,
            string companyId,
            CancellationToken token)
        {

            var parameters = new List<Tuple<string, object>>()
            {
                new Tuple<string, object>("dtFrom", Convert.ToString(fromDate, CultureInfo.InvariantCulture)),
                new Tuple<string, object>("dtTo", Convert.ToString(toDate, CultureInfo.InvariantCulture)),
            };

            return RestClientFuncExtensions.WithAuthorization<IEnumerable<BonusDTO>>(
                (client, uri) => client.GetAsync(uri, token),
                $"{loyaltyUrl}/api/transaction/getBonus",
                loyaltyToken,
                companyId,
                parameters);

        }

        /// <summary>
        /// Asks for bonuses in a fixed window that starts now and ends seven days later. The caller
        /// cannot choose the window.
        /// </summary>
        public Task<IEnumerable<BurningBonusDTO>> GetBurningBonuses(string loyaltyUrl,
            string loyaltyToken,
            string companyId,
            CancellationToken token)
        {
            // DateTime.Now gives device local time and is read twice, so dtTo is the second
            // reading plus seven days. A call made at moment T therefore sends roughly T and T
            // plus seven days, both in invariant format.
            var parameters = new List<Tuple<string, object>>
            {
                new Tuple<string, object>("dtFrom", DateTime.Now.ToString(CultureInfo.InvariantCulture)),
                new Tuple<string, object>("dtTo", DateTime.Now.AddDays(7).ToString(CultureInfo.InvariantCulture))
            };

            // Uses the GetRetirementBonus endpoint and BurningBonusDTO, unlike the getBonus
            // endpoint the other bonus queries use.
            return RestClientFuncExtensions.WithAuthorization<IEnumerable<BurningBonusDTO>>(
                (client, uri) => client.GetAsync(uri, token),
                $"{loyaltyUrl}/api/transaction/GetRetirementBonus", loyaltyToken, companyId,
                parameters);
        }

        /// <summary>
        /// Lists the customer's discount cards with a plain authorized GET and no parameters.
        /// </summary>
        public Task<IEnumerable<CardDTO>> GetCards(string loyaltyUrl,
            string loyaltyToken,
            string companyId,
            CancellationToken token)
        {
            return RestClientFuncExtensions.WithAuthorization<IEnumerable<CardDTO>>(
                (client, uri) => client.GetAsync(uri, token),
                $"{loyaltyUrl}/api/discountCard/get", loyaltyToken, companyId);
        }

        /// <summary>
        /// Reads favourite categories from favoriteItem/get; SaveCategories writes to the same
        /// favoriteItem area with favoriteItem/save.
        /// </summary>
        public Task<FavoriteCategoriesDTO> GetCategoriesAsync(string loyaltyUrl,
            string loyaltyToken,
            string companyId,
            CancellationToken token)
        {
            return RestClientFuncExtensions.WithAuthorization<FavoriteCategoriesDTO>(
                (client, uri) => client.GetAsync(uri, token),
                $"{loyaltyUrl}/api/favoriteItem/get", loyaltyToken, companyId);
        }

        /// <summary>
        /// Fetches one cheque by its long id, sent as the query parameter "id". It also passes
        /// "2.0" as the trailing argument of the overload that takes both parameters and a string.
        /// </summary>
        public Task<ChequeDTO> GetCheque(long chequeId,
            string loyaltyUrl,
            string loyaltyToken,
            string companyId,
            CancellationToken token)
        {
            return RestClientFuncExtensions.WithAuthorization<ChequeDTO>(
                (client, uri) => client.GetAsync(uri, token),
                $"{loyaltyUrl}/api/cheque/get",
                loyaltyToken,
                companyId,
                new List<Tuple<string, object>>
                {
                    new Tuple<string, object>("id", chequeId)
                }, "2.0");
        }

        /// <summary>
        /// Paged cheque history for one card. A null cardId is still added as a "discountCardID"
        /// entry, just as the null paging values are in the bonus query.
        /// </summary>
        public Task<IEnumerable<ModernChequeRefDTO>> GetChequeGroupsAsync(long? cardId,
            int? skip,
            int? take,
            DateTime? from,
            DateTime? to,
            string loyaltyUrl,
            string loyaltyToken,
            string companyId,
            CancellationToken token)
        {
            var parameters = new List<Tuple<string, object>>()
            {
                new Tuple<string, object>("discountCardID", cardId),
                new Tuple<string, object>("skip", skip),
                new Tuple<string, object>("take", take),
                new Tuple<string, object>("dtFrom", Convert.ToString(from, CultureInfo.InvariantCulture)),
                new Tuple<string, object>("dtTo", Convert.ToString(to, CultureInfo.InvariantCulture))
            };

            // Shares the getcheques endpoint with GetChequesForPeriodAsync; only the presence of
            // skip and take differs.
            return RestClientFuncExtensions.WithAuthorization<IEnumerable<ModernChequeRefDTO>>(
                (client, uri) => client.GetAsync(uri, token),
                $"{loyaltyUrl}/api/cheque/getcheques",
                loyaltyToken,
                companyId,
                parameters);
        }

        /// <summary>
        /// Unpaged variant of the cheque query. Null dates become empty strings through
        /// Convert.ToString, and a null card id stays a null entry.
        /// </summary>
        public Task<IEnumerable<ModernChequeRefDTO>> GetChequesForPeriodAsync(long? cardId,
            DateTime? fromDate,
            DateTime? toDate,
            string loyaltyUrl,
            string loyaltyToken,
            string companyId,
            CancellationToken token)
        {
            var parameters = new List<Tuple<string, object>>()
            {
                new Tuple<string, object>("discountCardID", cardId),
                new Tuple<string, object>("dtFrom", Convert.ToString(fromDate, CultureInfo.InvariantCulture)),
                new Tuple<string, object>("dtTo", Convert.ToString(toDate, CultureInfo.InvariantCulture))
            };

            return RestClientFuncExtensions.WithAuthorization<IEnumerable<ModernChequeRefDTO>>(
                (client, uri) => client.GetAsync(uri, token),
                $"{loyaltyUrl}/api/cheque/getcheques",
                loyaltyToken,
                companyId,
                parameters);
        }

        /// <summary>
        /// Coupons come from the mailing area of the API, through getByCoupon, not from the card or
        /// promotion endpoints.
        /// </summary>
        public Task<IEnumerable<CouponDTO>> GetCoupons(string loyaltyUrl,
            string loyaltyToken,
            string companyId,
            CancellationToken token)
        {
            return RestClientFuncExtensions.WithAuthorization<IEnumerable<CouponDTO>>(
                (client, uri) => client.GetAsync(uri, token),
                $"{loyaltyUrl}/api/mailing/getByCoupon", loyaltyToken, companyId);
        }

        /// <summary>
        /// Single-object GET returning an IndicatorDTO; it takes no parameters beyond the usual
        /// three.
        /// </summary>
        public Task<IndicatorDTO> GetIndicator(string loyaltyUrl,
            string loyaltyToken,
            string companyId,
            CancellationToken token)
        {
            return RestClientFuncExtensions.WithAuthorization<IndicatorDTO>(
                (client, uri) => client.GetAsync(uri, token),
                $"{loyaltyUrl}/api/indicator/get", loyaltyToken, companyId);
        }

        /// <summary>
        /// Uses the overload that takes a trailing string without a parameter list and passes "2.0"
        /// to it, the same extra argument GetCheque and GetProfileProperties use.
        /// </summary>
        public Task<IEnumerable<NotificationRefDTO>> GetNotifications(string loyaltyUrl,
            string loyaltyToken,
            string companyId,
            CancellationToken token)
        {
            return RestClientFuncExtensions.WithAuthorization<IEnumerable<NotificationRefDTO>>(
                (client, uri) => client.GetAsync(uri, token),
                $"{loyaltyUrl}/api/mailing/Get", loyaltyToken, companyId, "2.0");
        }

        /// <summary>
        /// Fetches only a notification's content through getcontent. The id comes after companyId
        /// in the argument order, unlike GetCheque, where it comes first.
        /// </summary>
        public Task<NotificationContentDTO> GetNotificationContent(string loyaltyUrl,
            string loyaltyToken,
            string companyId,
            long id,
            CancellationToken token)
        {
            var parameters = new List<Tuple<string, object>>
            {
                    new Tuple<string, object>("id", id)
            };

            return RestClientFuncExtensions.WithAuthorization<NotificationContentDTO>(
                (client, uri) => client.GetAsync(uri, token),
                $"{loyaltyUrl}/api/mailing/getcontent", loyaltyToken, companyId, parameters);
        }

        /// <summary>
        /// Same "id" query parameter as GetNotificationContent, but the getById endpoint returns
        /// the whole NotificationDTO.
        /// </summary>
        public Task<NotificationDTO> GetNotification(string loyaltyUrl,
            string loyaltyToken,
            string companyId,
            long id,
            CancellationToken token)
        {
            var parameters = new List<Tuple<string, object>>
            {
                    new Tuple<string, object>("id", id)
            };

            return RestClientFuncExtensions.WithAuthorization<NotificationDTO>(
                (client, uri) => client.GetAsync(uri, token),
                $"{loyaltyUrl}/api/mailing/getById", loyaltyToken, companyId, parameters);
        }

        /// <summary>
        /// Lists promotion program offers; the same promotionProgram area also supplies the
        /// about-program text.
        /// </summary>
        public Task<IEnumerable<PromotionProgramOfferDTO>> GetOffers(string loyaltyUrl,
            string loyaltyToken,
            string companyId,
            CancellationToken token)
        {
            return RestClientFuncExtensions.WithAuthorization<IEnumerable<PromotionProgramOfferDTO>>(
                (client, uri) => client.GetAsync(uri, token),
                $"{loyaltyUrl}/api/promotionProgram/get", loyaltyToken, companyId);
        }

        /// <summary>
        /// Plain authorized GET to api/point for a list of PointDTO.
        /// </summary>
        public Task<IEnumerable<PointDTO>> GetPoints(string loyaltyUrl,
            string loyaltyToken,
            string companyId,
             CancellationToken token)
        {
            return RestClientFuncExtensions.WithAuthorization<IEnumerable<PointDTO>>(
                (client, uri) => client.GetAsync(uri, token),
                $"{loyaltyUrl}/api/point", loyaltyToken, companyId);
        }

        /// <summary>
        /// Reads profile properties with the "2.0" trailing argument. SaveProfileProperties writes
        /// them back through customer/save, using a different DTO type.
        /// </summary>
        public Task<IEnumerable<PropertyDTO>> GetProfileProperties(string loyaltyUrl,
            string loyaltyToken,
            string companyId,
            CancellationToken token)
        {
            return RestClientFuncExtensions.WithAuthorization<IEnumerable<PropertyDTO>>(
                (client, uri) => client.GetAsync(uri, token),
                $"{loyaltyUrl}/api/customer/get", loyaltyToken, companyId, "2.0");
        }

        /// <summary>
        /// Looks up the localities of one area. areaId is sent as "areaId", and both the parameter
        /// list and "2.0" are passed.
        /// </summary>
        public Task<IEnumerable<LocalityDTO>> GetLocality(long areaId,
            string loyaltyUrl,
            string loyaltyToken,
            string companyId,
            CancellationToken token)
        {
            var parameters = new List<Tuple<string, object>> {
               new Tuple<string, object>("areaId", areaId)
            };

            return RestClientFuncExtensions.WithAuthorization<IEnumerable<LocalityDTO>>(
                (client, uri) => client.GetAsync(uri, token),
                $"{loyaltyUrl}/api/locality/get", loyaltyToken, companyId, parameters, "2.0");
        }

        /// <summary>
        /// Reads the server settings DTO with no extra parameters.
        /// </summary>
        public Task<SettingsDTO> GetSettingsAsync(string loyaltyUrl,
            string loyaltyToken,
            string companyId,
            CancellationToken token)
        {
            return RestClientFuncExtensions.WithAuthorization<SettingsDTO>(
               (client, uri) => client.GetAsync(uri, token),
               $"{loyaltyUrl}/api/settings/get", loyaltyToken, companyId);
        }

        /// <summary>
        /// Fetches the properties of one store, identified by the query parameter "storeId".
        /// </summary>
        public Task<IEnumerable<StorePropertyDTO>> GetStoreProperties(long storeId,
            string loyaltyUrl,
            string loyaltyToken,
            string companyId,
            CancellationToken token)
        {
            var parameters = new List<Tuple<string, object>>
            {
                new Tuple<string, object>("storeId", storeId)
            };

            return RestClientFuncExtensions.WithAuthorization<IEnumerable<StorePropertyDTO>>(
                (client, uri) => client.GetAsync(uri, token),
                $"{loyaltyUrl}/api/store/properties", loyaltyToken, companyId, parameters);
        }

        /// <summary>
        /// Sends userLocationRelated explicitly as false, which is the one difference in its
        /// parameters from GetStoresByUserLocationAsync.
        /// </summary>
        public Task<IEnumerable<StoreDTO>> GetAllStoresAsync(bool withAddress,
            string loyaltyUrl,
            string loyaltyToken,
            string companyId,
            CancellationToken token)
        {
            return GetStoresBase(new List<Tuple<string, object>>
            {
                new Tuple<string, object>("withAddress", withAddress),
                new Tuple<string, object>("userLocationRelated", false)
            }, loyaltyUrl, loyaltyToken, companyId, token);
        }

        /// <summary>
        /// Sends only withAddress and leaves out the userLocationRelated flag, so whatever the
        /// server does when that flag is absent decides which stores come back.
        /// </summary>
        public Task<IEnumerable<StoreDTO>> GetStoresByUserLocationAsync(bool withAddress,
            string loyaltyUrl,
            string loyaltyToken,
            string companyId,
            CancellationToken token)
        {
            return GetStoresBase(new List<Tuple<string, object>>
            {
                new Tuple<string, object>("withAddress", withAddress),
            }, loyaltyUrl, loyaltyToken, companyId, token);
        }

        /// <summary>
        /// The areaId argument is sent under the key "administrativeAreaId", not "areaId" as in
        /// GetLocality.
        /// </summary>
        public Task<IEnumerable<StoreDTO>> GetStoresByAreaAsync(bool withAddress,
            long areaId,
            string loyaltyUrl,
            string loyaltyToken,
            string companyId,
            CancellationToken token)
        {
            return GetStoresBase(new List<Tuple<string, object>>
            {
                new Tuple<string, object>("withAddress", withAddress),
                new Tuple<string, object>("administrativeAreaId", areaId)
            }, loyaltyUrl, loyaltyToken, companyId, token);
        }

        /// <summary>
        /// Awaits the helper instead of returning its task. As a result, an exception thrown while
        /// GetStoresBase builds the call is stored on the returned task instead of being thrown
        /// straight at the caller.
        /// </summary>
        public async Task<IEnumerable<StoreDTO>> GetStoresByLocalityAsync(bool withAddress,
            long localityId,
            string loyaltyUrl,
            string loyaltyToken,
            string companyId,
            CancellationToken token)
        {
            return await GetStoresBase(new List<Tuple<string, object>>
            {
                new Tuple<string, object>("withAddress", withAddress),
                new Tuple<string, object>("localityId", localityId)
            }, loyaltyUrl, loyaltyToken, companyId, token);
        }

        /// <summary>
        /// Single point of contact for the store/get endpoint. The four public store methods differ
        /// only in the parameter list they pass here.
        /// </summary>
        private Task<IEnumerable<StoreDTO>> GetStoresBase(IEnumerable<Tuple<string, object>> parameters,
            string loyaltyUrl,
            string loyaltyToken,
            string companyId,
            CancellationToken token)
        {
            return RestClientFuncExtensions.WithAuthorization<IEnumerable<StoreDTO>>(
                (client, uri) => client.GetAsync(uri, token),
                $"{loyaltyUrl}/api/store/get", loyaltyToken, companyId, parameters);
        }

        /// <summary>
        /// Unauthenticated GET to the proxy's term endpoint, returning the terms text as a string.
        /// </summary>
        public Task<string> GetTermsOfUse(string applicationVersion, string companyId, CancellationToken token)
        {
            return RestClientFuncExtensions.WithoutAuthorization<string>(
                (client, uri) => client.GetAsync(uri, token),
                $"{Constants.cMobileAppServerUrl}/term",
                companyId,
                applicationVersion);
        }

        /// <summary>
        /// Proxy check endpoint, authorized with serverMpToken. The response is read as a bool.
        /// </summary>
        public Task<bool> GetUpToDateBuildInfo(string serverMpToken,
            string applicationVersion,
            string companyId,
            CancellationToken token)
        {
            return RestClientFuncExtensions.WithAuthorization<bool>(
                (client, uri) => client.GetAsync(uri, token),
                $"{Constants.cMobileAppServerUrl}/check",
                serverMpToken,
                companyId);
        }

        /// <summary>
        /// Replaces the saved favourite categories with the JSON array of ids sent in a POST body;
        /// for example, 3 and 7 become "[3,7]". The PostAsync call does not pass the token
        /// parameter.
        /// </summary>
        public Task SaveCategories(IEnumerable<long> categories,
            string loyaltyUrl,
            string loyaltyToken,
            string companyId,
            CancellationToken token)
        {
            string jsonString = JsonConvert.SerializeObject(categories);

            HttpContent httpContent = new StringContent(jsonString, Encoding.UTF8, "application/json");

            return RestClientFuncExtensions.WithAuthorization(
                   (client, uri) => client.PostAsync(uri, httpContent),
                   $"{loyaltyUrl}/api/favoriteItem/save",
                   loyaltyToken,
                   companyId);
        }

        /// <summary>
        /// Posts the profile properties as a JSON array. The type argument is object, so the
        /// response is not bound to any DTO, and the caller receives a plain Task.
        /// </summary>
        public Task SaveProfileProperties(IEnumerable<UploadingPropertyDTO> properties,
            string loyaltyUrl,
            string loyaltyToken,
            string companyId,
            CancellationToken token)
        {
            string jsonString = JsonConvert.SerializeObject(properties);

            StringContent content = new StringContent(jsonString, Encoding.UTF8, "application/json");

            return RestClientFuncExtensions.WithAuthorization<object>(
                (client, uri) => client.PostAsync(uri, content, token),
                $"{loyaltyUrl}/api/customer/save",
                loyaltyToken,
                companyId);
        }

        /// <summary>
        /// Registers the device's push messaging token with the proxy. This method takes no
        /// CancellationToken, so the PUT cannot be cancelled from here.
        /// </summary>
        public Task SendMessagingToken(string serverMpToken,
            string hardwareSerial,
            string platformType,
            string messagingToken,
            string companyId)
        {
            // The DTO property is spelled HarwareSerial as declared. platformType is already a
            // string, so ToString returns it unchanged, and a null value throws
            // NullReferenceException here before any request is made.
            var postBody = new PushMessagingDTO
            {
                MessagingToken = messagingToken,
                HarwareSerial = hardwareSerial,
                PlatformType = platformType.ToString()
            };

            string jsonString = JsonConvert.SerializeObject(postBody);

            HttpContent httpContent = new StringContent(jsonString, Encoding.UTF8, "application/json");

            // Passes string.Empty as the trailing string argument, in the position where
            // UploadCounters passes applicationVersion.
            return RestClientFuncExtensions.WithAuthorization(
                   (client, uri) => client.PutAsync(uri, httpContent),
                   $"{Constants.cMobileAppServerUrl}/messaging",
                   serverMpToken,
                   companyId,
                   string.Empty);
        }

        /// <summary>
        /// Marks one notification as read. Its id is wrapped in a one-element list so the body
        /// keeps the array shape DeleteNotification uses; for example, 42 becomes "[42]".
        /// </summary>
        public Task SetNotificationsReadStatus(long notificationId,
            string loyaltyUrl,
            string loyaltyToken,
            string companyId,
            CancellationToken token)
        {
            var content = JsonConvert.SerializeObject(new List<long> { notificationId });
            StringContent httpContent = new StringContent(content, Encoding.UTF8, "application/json");

            // Typed as a list of NotificationRefDTO, but the method returns a plain Task, so no
            // list reaches the caller.
            return RestClientFuncExtensions.WithAuthorization<IEnumerable<NotificationRefDTO>>(
                (client, uri) => client.PutAsync(uri, httpContent, token),
                $"{loyaltyUrl}/api/mailing/setRead", loyaltyToken, companyId);
        }

        /// <summary>
        /// Uploads the counters DTO as JSON in a PUT to the proxy, authorized with serverMpToken,
        /// and passes applicationVersion as the trailing string argument.
        /// </summary>
        public Task UploadCounters(string serverMpToken,
            string applicationVersion,
            CountersDTO counters,
            string companyId,
            CancellationToken token)
        {
            string jsonString = JsonConvert.SerializeObject(counters);

            HttpContent httpContent = new StringContent(jsonString, Encoding.UTF8, "application/json");

            return RestClientFuncExtensions.WithAuthorization(
                   (client, uri) => client.PutAsync(uri, httpContent, token),
                   $"{Constants.cMobileAppServerUrl}/counters",
                   serverMpToken,
                   companyId,
                   applicationVersion);
        }

        /// <summary>
        /// Completes registration on the proxy, which is authorized with serverMpToken. The loyalty
        /// registration token and the promotion code go in the query string as "loyaltyToken" and
        /// "coupon", and the properties go in the JSON body.
        /// </summary>
        public Task<SuccessRegistrationDTO> UploadRegistrationProperties(string serverMpToken,
            string loyaltyRegistrationToken,
            string promotionCode,
            string applicationVersion,
            IEnumerable<UploadingPropertyDTO> properties,
            string companyId,
            CancellationToken token)
        {
            var parameters = new List<Tuple<string, object>>()
            {
                    new Tuple<string, object>("loyaltyToken", loyaltyRegistrationToken),
                    new Tuple<string, object>("coupon", promotionCode)
            };

            string jsonString = JsonConvert.SerializeObject(properties);

            StringContent content = new StringContent(jsonString, Encoding.UTF8, "application/json");

            // The async lambda awaits PostAsync and returns the same response the task would
            // carry. The call behaves as the plain lambdas used elsewhere in this class.
            return RestClientFuncExtensions.WithAuthorization<SuccessRegistrationDTO>(
                async (client, uri) => await client.PostAsync(uri, content, token),
                $"{Constants.cMobileAppServerUrl}/saveclient",
                serverMpToken,
                companyId,
                parameters);
        }

        /// <summary>
        /// Requests a one-time code for a card, with the number sent as "number". Note that
        /// cardNumber comes after companyId in the argument order.
        /// </summary>
        public Task<OneTimeCodeDTO> GetOneTimeCode(string loyaltyUrl, string loyaltyToken,
            string companyId, string cardNumber, CancellationToken token)
        {
            var parameters = new List<Tuple<string, object>>
            {
                    new Tuple<string, object>("number", cardNumber)
            };

            return RestClientFuncExtensions.WithAuthorization<OneTimeCodeDTO>(
                (client, uri) => client.GetAsync(uri, token),
                $"{loyaltyUrl}/api/discountCard/onetimecode", loyaltyToken, companyId, parameters);
        }

        /// <summary>
        /// First of three separate password calls. Nothing here carries state between them, so each
        /// caller passes whatever the previous step returned.
        /// </summary>
        public Task<VerificationCodeDTO> GetPasswordVerificationCodeAsync(string loyaltyUrl,
          string loyaltyToken,
          string companyId,
          CancellationToken token)
        {
            return RestClientFuncExtensions.WithAuthorization<VerificationCodeDTO>(
                (client, uri) => client.GetAsync(uri, token),
                $"{loyaltyUrl}/api/customer/getverificationcode", loyaltyToken, companyId);
        }

        /// <summary>
        /// Wraps the entered code in a CheckVerificationCodeDto and sends it as the JSON body of a
        /// PUT. The answer is a PasswordDescriptionDto.
        /// </summary>
        public Task<PasswordDescriptionDto> CheckPasswordVerificationCodeAsync(string verificationCode,
            string loyaltyUrl,
            string loyaltyToken,
            string companyId,
            CancellationToken token)
        {
            var postContent = new CheckVerificationCodeDto
            {
                Code = verificationCode
            };

            var jsonString = JsonConvert.SerializeObject(postContent);

            var content = new StringContent(jsonString, Encoding.UTF8, "application/json");

            return RestClientFuncExtensions.WithAuthorization<PasswordDescriptionDto>(
               (client, uri) => client.PutAsync(uri, content, token),
               $"{loyaltyUrl}/api/customer/checkverificationcode", loyaltyToken, companyId);

        }

        /// <summary>
        /// Sends the new password together with the caller-supplied authorizationToken as a
        /// serialized UpdatePasswordDto in a PUT body, not in the query string.
        /// </summary>
        public Task UpdatePasswordAsync(string password,
            string authorizationToken,
            string loyaltyUrl,
            string loyaltyToken,
            string companyId,
            CancellationToken token)
        {
            var postContent = new UpdatePasswordDto
            {
                Password = password,
                AuthorizationToken = authorizationToken
            };

            var jsonString = JsonConvert.SerializeObject(postContent);

            var content = new StringContent(jsonString, Encoding.UTF8, "application/json");

            return RestClientFuncExtensions.WithAuthorization(
                (client, uri) => client.PutAsync(uri, content, token),
                $"{loyaltyUrl}/api/customer/updatepassword", loyaltyToken, companyId);
        }

        /// <summary>
        /// Lists administrative areas with a plain authorized GET.
        /// </summary>
        public Task<IEnumerable<AreaDTO>> GetAreas(string loyaltyUrl,
            string loyaltyToken,
            string companyId,
            CancellationToken token)
        {
            return RestClientFuncExtensions.WithAuthorization<IEnumerable<AreaDTO>>(
                (client, uri) => client.GetAsync(uri, token),
                $"{loyaltyUrl}/api/area", loyaltyToken, companyId);
        }

        /// <summary>
        /// Here the id is a string, while other notification calls use long. The body is created
        /// inside the lambda with StringContent(string), which carries text/plain in UTF-8 rather
        /// than application/json.
        /// </summary>
        public Task SetPushNotificationReceivedStatus(string id,
            string loyaltyUrl,
            string loyaltyToken,
            string companyId,
            CancellationToken token)
        {
            var parameters = new List<Tuple<string, object>>
            {
                new Tuple<string, object>("id", id)
            };

            return RestClientFuncExtensions.WithAuthorization(
                (client, uri) => client.PutAsync(uri, new StringContent(string.Empty), token),
                $"{loyaltyUrl}/api/mailing/setReceived", loyaltyToken, companyId, parameters);
        }

        /// <summary>
        /// Takes only an address: no token, no company id and no cancellation. The path is appended
        /// as given, so a trailing slash in endpointAddress yields a double slash before "api".
        /// </summary>
        public Task<bool> CheckAliveAsync(string endpointAddress)
        {
            return RestClientFuncExtensions.CheckAliveAsync(
                (client, uri) => client.GetAsync(uri), $"{endpointAddress}/api/alive");
        }

        /// <summary>
        /// Looks up an item by store and code, sent as "storeUid" and "code". No CancellationToken
        /// is accepted, and the GET is issued without one.
        /// </summary>
        public Task<PricecheckerResultDTO> CheckPriceAsync(string loyaltyUrl,
            string loyaltyToken,
            string companyId,
            string storeUid,
            string itemCode)
        {
            var parameters = new List<Tuple<string, object>>
            {
                new Tuple<string, object>("storeUid", storeUid),
                new Tuple<string, object>("code", itemCode)
            };

            return RestClientFuncExtensions.WithAuthorization<PricecheckerResultDTO>(
                (client, uri) => client.GetAsync(uri),
                $"{loyaltyUrl}/api/pricechecker",
                loyaltyToken,
                companyId,
                parameters);
        }

        /// <summary>
        /// Lists the reasons a user can pick when leaving feedback.
        /// </summary>
        public Task<IEnumerable<FeedbackReasonDTO>> GetFeedbackReasonsAsync(string loyaltyUrl,
            string loyaltyToken,
            string companyId,
            CancellationToken token)
        {
            return RestClientFuncExtensions.WithAuthorization<IEnumerable<FeedbackReasonDTO>>(
                (client, uri) => client.GetAsync(uri, token),
                $"{loyaltyUrl}/api/feedback/getreasons", loyaltyToken, companyId);
        }

        /// <summary>
        /// Posts the whole FeedbackDTO as JSON with the cancellation token, in the same way
        /// UploadFeedbackAsync's sibling endpoints send their bodies.
        /// </summary>
        public Task UploadFeedbackAsync(string loyaltyUrl,
            string loyaltyToken,
            string companyId,
            FeedbackDTO feedback,
            CancellationToken token)
        {
            var postClient = JsonConvert.SerializeObject(feedback);

            HttpContent requestContent = new StringContent(postClient, Encoding.UTF8, "application/json");

            return RestClientFuncExtensions.WithAuthorization(
                (client, uri) => client.PostAsync(uri, requestContent, token),
                $"{loyaltyUrl}/api/feedback/uploadfeedback", loyaltyToken, companyId);
        }

        /// <summary>
        /// Rates one product of one cheque. Evaluation and the low-evaluation reason are bytes, so
        /// each must lie in the range 0 to 255, and the reason is sent even when it is unused.
        /// </summary>
        public Task EvaluateProductAsync(string loyaltyUrl,
            string loyaltyToken,
            string companyId,
            long chequeId,
            long productId,
            byte evaluation,
            byte lowEvaluationReason,
            string comment,
            CancellationToken cancellationToken)
        {
            var evaluationClient = new EvaluationDTO
            {
                ChequeId = chequeId,
                ProductId = productId,
                Evaluation = evaluation,
                Reason = lowEvaluationReason,
                Comment = comment
            };

            var postForm = JsonConvert.SerializeObject(evaluationClient);

            HttpContent requestContent = new StringContent(postForm, Encoding.UTF8, "application/json");

            return RestClientFuncExtensions.WithAuthorization(
                (client, uri) => client.PutAsync(uri, requestContent, cancellationToken),
                $"{loyaltyUrl}/api/productitem/evaluate", loyaltyToken, companyId);
        }

        /// <summary>
        /// The keys here are lower case ("dtfrom", "dtto", "discountcardid") unlike the camel-case
        /// keys of the other queries. from and to are not nullable, so both are always sent as
        /// invariant-format strings, while a null card id is still added as an entry.
        /// </summary>
        public Task<ReportDTO> GetReportAsync(string loyaltyUrl,
            string loyaltyToken,
            string companyId,
            CancellationToken cancellationToken,
            DateTime from,
            DateTime to,
            long? discountCardId)
        {
            var parameters = new List<Tuple<string, object>>()
            {
                  new Tuple<string, object>("dtfrom", Convert.ToString(from, CultureInfo.InvariantCulture)),
                  new Tuple<string, object>("dtto", Convert.ToString(to, CultureInfo.InvariantCulture)),
                  new Tuple<string, object>("discountcardid", discountCardId),
            };

            return RestClientFuncExtensions.WithAuthorization<ReportDTO>(
                           (client, uri) => client.GetAsync(uri, cancellationToken),
                           $"{loyaltyUrl}/api/cheque/getreport",
                           loyaltyToken,
                           companyId,
                           parameters);
        }

        /// <summary>
        /// Reads the activity of the current card with no parameters beyond the token and company
        /// id.
        /// </summary>
        public Task<CardActivityDTO> GetCardActivityAsync(string loyaltyUrl,
            string loyaltyToken,
            string companyId,
            CancellationToken token)
        {
            return RestClientFuncExtensions.WithAuthorization<CardActivityDTO>(
                (client, uri) => client.GetAsync(uri, token),
                $"{loyaltyUrl}/api/discountCard/getcardactivity",
                loyaltyToken,
                companyId);
        }
    }
}
