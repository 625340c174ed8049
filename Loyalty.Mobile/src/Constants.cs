namespace Loyalty.Mobile
{
    /// <summary>
    /// Setting and storage keys must keep their values, or values saved under the old key are no
    /// longer found.
    /// </summary>
    public static class Constants
    {
        public const string cConfirmationCodeRequestedDate = "confirmation-code-requested-date";

        /// <summary>
        /// Renaming this points the app at a different database file.
        /// </summary>
        public const string cDatabaseFileName = "loyalty_mobile.db";

        public const string cAdministrativeAreaPropertyId = "AdministrativeArea";

        public const string cEMAILSubscribedPropertyId = "IsEMAILSubscribed";

        public const string cSecondNamePropertyId = "SecondName";

        public const string cLastNamePropertyId = "LastName";

        public const string cSMSSubscribedPropertyId = "IsSMSSubscribed";

        public const string cLocalityPropertyId = "Locality";

        /// <summary>
        /// Same value as cPassword but a separate constant, so either can change alone.
        /// </summary>
        public const string cPasswordPropertyId = "Password";

        /// <summary>
        /// Demo account phone code digit.
        /// </summary>
        public const string cDemoPhoneDigit = @"0";

        /// <summary>
        /// SMS confirmation code for demo account.
        /// </summary>
        public const string cConfirmationDemoCode = @"046729138";

        /// <summary>
        /// Token for Apple demo account.
        /// </summary>
        public const string cAppleDemoLoyaltyToken = "<APPLE_DEMO_LOYALTY_TOKEN>";

        /// <summary>
        /// Disabled favorite category chapter image name.
        /// </summary>
        public const string cDisabledFavoriteCategoryImageName = "heart_disabled.png";

        /// <summary>
        /// Unselected favorite category chapter image name.
        /// </summary>
        public const string cUnselectedFavoriteCategoryImageName = "heart_unselected.png";

        /// <summary>
        /// Selected favorite category chapter image name.
        /// </summary>
        public const string cSelectedFavoriteCategoryImageName = "heart_selected.png";

        /// <summary>
        /// Chapter used when push data carries no chapter.
        /// </summary>
        public const string cNotificationChapterName = "notification";

        public const int cDownloadableItemsInGroupQuantity = 10;

        /// <summary>
        /// In milliseconds: 3000 ms is 3 s.
        /// </summary>
        public const int cAppExitDoubleTapMills = 3000;

        /// <summary>
        /// A resume after a pause of at least this many hours, with credentials set, reselects the
        /// home chapter. A pause of 1.5 h does not.
        /// </summary>
        public const int cCriticalUpdateOnAppResumeTimeoutHours = 2;

        /// <summary>
        /// Sms blockade timeout in minutes.
        /// </summary>
        public const int cSmsFreezTimeoutMin = 1;

        /// <summary>
        /// Application exit delay in seconds.
        /// </summary>
        public const int cAppExitDelaySec = 3;

        public const int cMarketRedirectionDelaySec = 2;

        /// <summary>
        /// "Currency" term.
        /// </summary>
        public const string cCurrency = "currency";

        public const string cCode = "code";

        /// <summary>
        /// Bytes per kilobyte. A 100 KB limit is 100 × 1024 = 102 400 bytes.
        /// </summary>
        public const int cKByte = 1024;

        /// <summary>
        /// In kilobytes; multiply by cKByte to get bytes.
        /// </summary>
        public const int cAttachedImageDefaultKByteCount = 100;

        public const int cFeedbackDefaultAttachmentsCount = 2;

        /// <summary>
        /// In kilobytes, like cAttachedImageDefaultKByteCount.
        /// </summary>
        public const int cFeedbackDefaultAttachementKByteCount = 100;

        public const int cDefaultJpegCompression = 75;

        /// <summary>
        /// Seconds. The type is unsigned, so a negative value cannot be assigned.
        /// </summary>
        public const uint cFlyoutShowTimeSec = 5;

        public const float cDefaultFontSize = 16;

        public const int cMapDisplayRadiusKm = 1;

        public const int cRemoveStartText = 0;

        public const int cRemoveExcludeText = 2;

        public const int cWaitForNotificationsRestoreDelaySec = 3;

        public const int cYSplashCard = 20;

        /// <summary>
        /// Length is 1.5 × width: a width of 200 gives a length of 300.
        /// </summary>
        public const float cSplashCardLengthToWidthRation = 1.5f;

        public const string cWrapSign = "*";

        public const int cBadgeNotificationId = 999999;

        public const int cDateRangeMaxChoosePeriodYears = 3;

        /// <summary>
        /// Delta in kilometres between user location and nearest store to show it in search store list.
        /// </summary>
        public const double cUserLocalizationToStoreKm = 0.5; // 500 m

        public const string cStaticStoresFileName = "staticstores.txt";

        /// <summary>
        /// Agreement key for setting.
        /// </summary>
        public const string cAgreement = "Agreement";

        /// <summary>
        /// Main card ke for setting.
        /// </summary>
        public const string cMainCardNumber = "MainCardNumber";

        /// <summary>
        /// LoyaltyToken key name for setting.
        /// </summary>
        public const string cLoyaltyToken = "LoyaltyToken";

        /// <summary>
        /// Terms of use key for setting.
        /// </summary>
        public const string cTermsOfUseKey = "TermsOfUse";

        public const string cVirtualCardBindingActivityEnabled = "virtualcardbindingactivityenabled";

        public const string cPhysicalCardBindingActivityEnabled = "physicalcardbindingactivityenabled";

        /// <summary>
        /// Read with a default of false at start-up. A filled worksheet with this still false opens
        /// card registration.
        /// </summary>
        public const string cIsDiscountCardExist = "is-discount-card-exist";

        /// <summary>
        /// Also defaults to false when absent, which means an absent key never triggers
        /// registration.
        /// </summary>
        public const string cIsWorkcheetFilled = "is-worksheet-filled";


        public const string cPhoneNumber = "PhoneNumber";

        public const string cMobileServerToken = "MobileServerToken";

        /// <summary>
        /// On non-Android platforms, an absent or empty value at start-up clears secure storage.
        /// </summary>
        public const string cLoyaltyUrl = "LoyaltyUrl";

        /// <summary>
        /// Loyalty phone key name for secure storage.
        /// </summary>
        public const string cSecureStoragePhoneKeyName = "phone";

        public const string cDeviceToken = "device_token";

        public const string cPassword = "Password";

        public const string cIsFcmTokenUsedByMironor = "is_fcm_token_used_by_mironor";

        /// <summary>
        /// Stored key names. Changing one makes the value saved under the old name unreachable.
        /// </summary>
        public const string cLastApplyedIteration = "last_applyed_iteration";

        public const string cLoyaltyTokenKeyName = "loyalty_token_key_name";

        public const string cMobileServerTokenKeyName = "mobile_server_token_key_name";

        /// <summary>
        /// Phone number key name for secure storage.
        /// </summary>
        public const string cPnoneNumberKeyName = "phone_number_key_name";

        public const string cDataRelevanceKeyName = "data_relevance_key_name";
            
        public const string cIsTokenApplicable = "is-token-applicable";

        /// <summary>
        /// Property names in a request body; they must match the names the server reads.
        /// </summary>
        public const string cFcmTokenPropertyName = "messagingToken";

        public const string cHardwareSerialPropertyName = "hardwareSerial";

        public const string cPlatformTypePropertyName = "platformType";

        public const string cChannelId = "LoyaltyChannel_messages";

        public const string cChannelName = "NewMessages";

        //push keys
        public const string cMessageId = @"message_id";
        /// <summary>
        /// Changing a push key works only if the payload the server sends changes with it.
        /// </summary>
        public const string cTitle = @"title";
        public const string cBody = @"body";
        public const string cObjectId = @"objectId";
        public const string cChapter = @"chapter";
        public const string cPushImage = @"push_image";
        public const string cContent = @"content";

        /// <summary>
        /// Request timeout in seconds.
        /// </summary>
        public const int cRequestTimeOutSeconds = 30;

        /// <summary>
        /// Bearer header autorization name.
        /// </summary>
        public const string cBearerAutorizationName = "Bearer";

        /// <summary>
        /// Authorization scheme name, written before the credentials in the header value.
        /// </summary>
        public const string cBasicAutorizationHeaderName = "Basic";

        /// <summary>
        /// Application id header name.
        /// </summary>
        public const string cApplicationIdHeaderName = "Company";

        /// <summary>
        /// Version header name.
        /// </summary>
        public const string cVersionHeaderName = "Version";

        /// <summary>
        /// OS device type header name.
        /// </summary>
        public const string cOSDeviceType = "OS-Device-Type";

        /// <summary>
        /// Request token header name.
        /// </summary>
        public const string cRequestToken = "Request-Token";

        public const string cApiVersionHeaderName = "api-version";

        /// <summary>
        /// Media type for JSON request bodies.
        /// </summary>
        public const string cApplicationJsonContentType = "application/json";

        // Request url consts
        public const string cApiPathName = "api";

        // Request discount card constants
        public const string cDiscountCardControllerName = "discountCard";

        /// <summary>
        /// Route names are sent as written and must match the server's routes.
        /// </summary>
        public const string cGetVirtualCardVerificationActionName = "getvirtualcardverification";

        public const string cSetVirtualCardBindingAgreementActionName = "setvirtualcardbindingagreement";

        public const string cGetPhysicalCardVerificationActionName = "getphysicalcardverification";

        public const string cSetPhysicalCardBindingAgreementActionName = "setphysicalcardbindingagreement";

        public const string cCheckPhysicalCardVerificationValueActionName = "checkphysicalcardverificationvalue";

        public const string cBindPhysicalCardActionName = "checkPinCode";

        public const string cCardNumberParameterName = "number";

        public const string cAcceptedParameterName = "accepted";

        public const string cVerificationValueParameterName = "verification-value";

        public const string cBlockDiscountCardActionName = "blockDiscountCard";

        // Log in url consts.
        public const string cLoginControllerName = "login";

        public const string cConfigControllerName = "config";

        public const string cPhoneNumberParameterName = "phone";

        public const string cCheckCodeControllerName = "checkcode";

        public const string cVerificationCodeParameterName = "code";

        // Request mail constants.
        public const string cMailingControllerName = "mailing";

        public const string cMailingSetReadActionName = "setRead";

        public const string cMailingSetReceivedActionName = "setReceived";

        public const string cMailingDeleteActionName = "delete";

        // Request promotion program constants
        public const string cPromotionProgramControllerName = "promotionProgram";

        public const string cAliveControllerName = "alive";

        public const string cPointControllerName = "point";

        /// <summary>
        /// Several actions share the value "get". Each is its own constant so one route can change
        /// without the others.
        /// </summary>
        public const string cPromotionProgramGetActionName = "get";

        // Request about loyalty program constants.

        public const string cAboutLoyaltyProgramActionName = "getAboutProgramText";

        // Request promotion news constants.

        public const string cLoyaltyUrlControllerName = "loyaltyurl";

        // Request card activity constants.

        public const string cDiscountCardIdParameterName = "discountCardID";

        /// <summary>
        /// Differs only in case from cChequeReportFromDateParameterName. Each request keeps its own
        /// spelling.
        /// </summary>
        public const string cDtFromParameterName = "dtFrom";

        /// <summary>
        /// Differs only in case from cChequeReportToDateParameterName.
        /// </summary>
        public const string cDtToParameterName = "dtTo";

        public const string cTransactionControllerName = "transaction";

        public const string cGetBonusesActionName = "getBonus";

        public const string cGetBurningBonusesActionName = "GetRetirementBonus";

        // Request discount card data constants.

        public const string cDiscountCardGetActionName = "get";

        // Request favorite program constants.

        public const string cFavoriteCategoriesControllerName = "favoriteItem";

        public const string cFavoriteGetActionName = "get";

        // Request cheque constants.

        /// <summary>
        /// Cheque id parameter name for GetCheque request.
        /// </summary>
        public const string cChequeIdParameterName = "id";

        public const string cChequeControllerName = "cheque";

        public const string cGetChequeActionName = "get";

        public const string cGetChequesActionName = "getcheques";

        public const string cGetCouponsActionName = "getByCoupon";

        // Request indictor constants.

        /// <summary>
        /// Indicator controller name for request.
        /// </summary>
        public const string cIndicatorControllerName = "indicator";

        public const string cIndicatorGetActionName = "get";

        // Request notification constants.

        /// <summary>
        /// Controller name in GetNotification request.
        /// </summary>
        public const string cGetNotificationsActionName = "Get";

        public const string cGetNotificationByIdActionName = "getById";

        public const string cGetNotificationContentActionName = "getcontent";

        // Request user personal data constants.

        /// <summary>
        /// Controller name in GetCustomerAsync request.
        /// </summary>
        public const string cCustomerControllerName = "customer";

        /// <summary>
        /// Controller name in GetCustomerAsync request.
        /// </summary>
        public const string cSettingsControllerName = "settings";

        /// <summary>
        /// Controller name in GetCustomerAsync request.
        /// </summary>
        public const string cSettingsGetActionName = "get";

        /// <summary>
        /// Action name in GetCustomerAsync request.
        /// </summary>
        public const string cGetCardActivityActionName = "getcardactivity";

        // Request store constants.

        /// <summary>
        /// Store Uid parameter name for GetStoreProperties request.
        /// </summary>
        public const string cStoreIdParameterName = "storeId";

        /// <summary>
        /// Controller name for GetStores/GetStoreProperties requests.
        /// </summary>
        public const string cStoreControllerName = "store";

        public const string cGetStoresActionName = "get";

        public const string cGetStorePropertiesActionName = "properties";

        public const string cWithAddressParameterName = "withAddress";

        public const string cUserLocationRelatedParameterName = "userLocationRelated";

        // Request terms of use constants.

        public const string cTermControllerName = "term";

        public const string cCheckVersionControllerName = "check";

        // Request user favorite categories constants.

        /// <summary>
        /// Category actions controller name.
        /// </summary>
        public const string cFavoriteCategoriesSaveActionName = "save";

        /// <summary>
        /// Action name in GetCustomerAsync request.
        /// </summary>
        public const string cCustomerSaveActionName = "save";

        public const string cCustomerGetActionName = "get";

        // Request messaging constants.

        /// <summary>
        /// Messaging controller name for Get request.
        /// </summary>
        public const string cMessagingControllerName = "messaging";

        public const string cCountersControllerName = "counters";

        public const string cTokenParameterName = "loyaltyToken";

        public const string cCouponParameterName = "coupon";

        // Request crm constants.

        /// <summary>
        /// Controller name for GetIsCrmClient/SaveClient requests.
        /// </summary>
        public const string cSaveClientControllerName = "saveclient";

        /// <summary>
        /// Action name for GetOneTimeCode request.
        /// </summary>
        public const string cOneTimeCodeActionName = "onetimecode";

        // Reuqest administrative constants.
        public const string cLocalityControllerName = "locality";

        public const string cGetLocalityMethodName = "get";

        public const string cAreaIdParameterName = "areaId";

        public const string cAdministrativeAreaIdParameterName = "administrativeAreaId";

        public const string cLocalityIdParameterName = "localityId";

        //Verification and restore password constants

        public const string cGetVerificationCode = "getverificationcode";

        public const string cCheckVerificationCode = "checkverificationcode";

        public const string cUpdatePassword = "updatepassword";

        public const string cUpdatePasswordRequestPasswordParameterName = "password";


        public const string cSkipParameterName = "skip";

        public const string cTakeParameterName = "take";

        public const string cNotificationIdParameterName = "id";

        //DeviceToken constants.

        public const string cApplicationDataControllerName = "application-data";

        /// <summary>
        /// Same value as cHardwareSerialPropertyName, kept separate.
        /// </summary>
        public const string cDeviceTokenParameterName = "hardwareSerial";

        //Area

        public const string cAreaControllerName = "area";

        //Mailing Setreceived controller name and actions.

        public const string cMailingSetReceivedIdParameterName = "id";

        //Price checking constants.

        public const string cPricecheckerControllerName = "pricechecker";

        public const string cPricecheckerStoreUidParameterName = "storeUid";

        public const string cPricecheckerItemCodeParameterName = "code";

        //Feedback constants.

        public const string cFeedbackControllerName = "feedback";

        public const string cFeedbackGetReasonsActionName = "getreasons";

        public const string cFeedbacUploadFeedbackActionName = "uploadfeedback";

        //Product Item constants

        public const string cProductItemControllerName = "productitem";

        public const string cEvaluateMethodName = "evaluate";

        //Cheque Report constants

        public const string cGetChequesReportActionName = "getreport";

        public const string cChequeReportFromDateParameterName = "dtfrom";

        public const string cChequeReportToDateParameterName = "dtto";

        public const string cChequeReportDiscountCardIdParameterName = "discountcardid";

        public static readonly string cMobileAppServerUrl = System.Environment.GetEnvironmentVariable("LOYALTY_SERVER_URL") ?? "https://mironor.example/mobile";

        /// <summary>
        /// A mutable static shared across the whole process, not a constant. Any code may overwrite
        /// it.
        /// </summary>
        public static string hCaptchaToken = string.Empty;

        /// <summary>
        /// Technical chars (see description in Confluence).
        /// </summary>
        public static readonly string cTechnicalCharsPattern = @"\-\@\.1234567890 _+";

        /// <summary>
        /// Exclude invalid chars.
        /// </summary>
        public static readonly string cExcludeInvalidCharsPattern = @"[^{0}]+";

        /// <summary>
        /// Latin chars.
        /// </summary>
        public static readonly string cLatinicCharsPattern = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz";

        /// <summary>
        /// Cyrillic chars.
        /// </summary>
        public static readonly string cCyrillicCharsPattern = "АБВГДЕЁЖЗИЙКЛМНОПРСТУФХЦЧШЩЬЫЪЭЮЯабвгдеёжзийклмнопрстуфхцчшщьыъэюя";

        /// <summary>
        /// Cyrillic Kazako chars.
        /// </summary>
        public static readonly string cCyrillicKazakoCharsPattern = "АаӘәБбВвГгҒғДдЕеЁёЖжЗзИиЙйКкҚқЛлМмНнҢңОоӨөПпРрСсТтУуҰұҮүФфХхҺһЦцЧчШшЩщЪъЫыІіЬьЭэЮюЯя";

        /// <summary>
        ///Cyrillic Uzbek chars
        /// </summary>
        public static readonly string cCyrillicUzCharsPattern = "ҲҳЎўʼʻ‘";

        /// <summary>
        /// Matches "http" plus one optional word character, any three non-word characters, then the
        /// host up to the first '/', '|' or ':'. A port or path is therefore left out of the match.
        /// </summary>
        public static readonly string cHostNamePattern = @"http\w?\W{3}[^\/|:]+";

        public const int cLengthRestriction = 50;
    }
}
