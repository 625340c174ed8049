/*
 * Implements IRemoteDataService entirely in memory: each method ignores its URL, token and company
 * arguments and, after an artificial wait, returns fixed sample objects, empty sequences, null or
 * a completed task instead of contacting a server. The only shared state is the Random that sizes
 * those waits and the assembly handle used to read embedded text resources for the longer texts,
 * such as terms of use, coupons, offers and category descriptions. Most methods wait between one
 * and three seconds; GetLocality waits longer, and GetPoints, GetReportAsync and
 * GetCardActivityAsync return at once. No call depends on another having run first, and nothing a
 * caller sends is kept, so saves and updates never change what later reads return.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Loyalty.Mobile.Enums;
using Loyalty.Mobile.Exceptions;
using Loyalty.Mobile.Models.CaptchaModel;
using Loyalty.Mobile.Services.Abstract;
using Loyalty.Mobile.Services.DTOs;

namespace Loyalty.Mobile.Services
{
    /// <summary>
    /// Drop-in replacement for the remote service: callers get the same DTO shapes a server would
    /// send, which lets every screen be driven without a network. Because nothing is stored between
    /// calls, one instance can serve any sequence of requests in any order.
    /// </summary>
    public class DemoDataService : IRemoteDataService
    {
        /// <summary>
        /// Assembly that holds the embedded demo texts; every GetManifestResourceStream call in
        /// this class reads from it.
        /// </summary>
        private readonly Assembly _assembly;
        /// <summary>
        /// Prefix for manifest resource names. Names are built as this value plus ".Resources."
        /// plus the file name, so a text file must be embedded under exactly that name to be found.
        /// </summary>
        private readonly string _assemblyName;

        /// <summary>
        /// Seeded with the current second, so the seed is between 0 and 59 and two instances
        /// created within the same second produce identical delay sequences.
        /// </summary>
        private Random _rnd = new Random(DateTime.Now.Second);

        /// <summary>
        /// Resolves the assembly and its simple name once, so resource lookups in the methods below
        /// only have to format a string.
        /// </summary>
        public DemoDataService()
        {
            // Takes the assembly that defines this class, so the embedded demo resources must live
            // in the same project as the service.
            _assembly = typeof(DemoDataService).GetTypeInfo().Assembly;
            // GetName().Name is the simple name without version or culture, which is the form used
            // as the prefix of manifest resource names.
            _assemblyName = _assembly.GetName().Name;
        }

        /// <summary>
        /// Always yields null after the delay, so callers receive no virtual card verification
        /// details in demo mode.
        /// </summary>
        public async Task<CardVerificationDTO> GetVirtualCardVerificationAsync(string loyaltyUrl, string loyaltyToken, string companyId, CancellationToken token)
        {
            // Next(1000, 3000) excludes its upper bound, so the wait is 1000 to 2999 milliseconds,
            // roughly the latency of a real request.
            await Task.Delay(_rnd.Next(1000, 3000));
            return null;
        }

        /// <summary>
        /// Returning the delay task itself completes after the wait without any async state
        /// machine; the agreement is not recorded anywhere.
        /// </summary>
        public Task SetVirtualCardBindingAgreementAsync(string loyaltyUrl, string loyaltyToken, string companyId, CancellationToken token)
        {
            return Task.Delay(_rnd.Next(1000, 3000));
        }

        /// <summary>
        /// Accepts any card number and only waits; the list from GetCards does not gain the bound
        /// card.
        /// </summary>
        public Task BindCardByUser(string cardNumber, string loyaltyUrl, string loyaltyToken, string companyId, CancellationToken token)
        {
            return Task.Delay(_rnd.Next(1000, 3000));
        }

        /// <summary>
        /// Only waits; a later GetCards call still reports the demo card with IsBlocked false.
        /// </summary>
        public Task BlockCard(string cardNumber, string loyaltyUrl, string loyaltyToken, string companyId, CancellationToken token)
        {
            return Task.Delay(_rnd.Next(1000, 3000));
        }

        /// <summary>
        /// Any phone number is accepted. The returned code info allows 120 for LifeTime and three
        /// verification attempts, but nothing here counts attempts or checks expiry.
        /// </summary>
        public async Task<VerificationCodeDTO> CheckPhoneNumber(string phoneNumber, string applicationVersion, string companyId, CancellationToken token)
        {
            await Task.Delay(_rnd.Next(1000, 3000));
            return new VerificationCodeDTO
            {
                LifeTime = 120,
                TryCountVerification = 3,
            };
        }

        /// <summary>
        /// The phone number, version and company are ignored; only the code decides the outcome.
        /// </summary>
        public async Task<VerificationCodeInfoDTO> CheckVerificationCode(string phoneNumber, string verificationCode, string applicationVersion, string companyId, CancellationToken token)
        {
            await Task.Delay(_rnd.Next(1000, 3000));

            // Only this one fixed code passes, compared exactly and case-sensitively; any other
            // input, including null, leads to a LoyaltyException, which is how a server rejection
            // is imitated.
            if (!"046729138".Equals(verificationCode))
                throw new LoyaltyException("Код недействителен");

            // On success the caller receives fixed token strings, a demo server URL and
            // ExistDiscountCard true, so the sign-in flow continues as for a customer who already
            // has a card.
            return new VerificationCodeInfoDTO
            {
                ExistDiscountCard = true,
                LoyaltyToken = "00000000-0000-0000-0000-000000000000",
                LoyaltyUrl = "https://demo-server.example/",
                MpServerToken = "00000000-0000-0000-0000-000000000000",
            };
        }

        /// <summary>
        /// The ids are never read, so deleted notifications still appear in GetNotifications.
        /// </summary>
        public async Task DeleteNotification(IEnumerable<long> ids, string loyaltyUrl, string loyaltyToken, string companyId, CancellationToken token)
        {
            await Task.Delay(_rnd.Next(1000, 3000));
        }

        /// <summary>
        /// Returns the program description from an embedded text file rather than a literal, so
        /// long text can be edited without touching code.
        /// </summary>
        public async Task<string> GetAboutLoyaltyProgramm(string loyaltyUrl, string loyaltyToken, string companyId, CancellationToken token)
        {
            await Task.Delay(_rnd.Next(1000, 3000));
            // If no resource has that name, GetManifestResourceStream returns null and the
            // StreamReader constructor throws ArgumentNullException.
            var stream = _assembly.GetManifestResourceStream($"{_assemblyName}.Resources.demoAboutProgram.txt");
            var responseText = string.Empty;
            // The using block disposes the reader and with it the resource stream once the text
            // has been read.
            using (var reader = new StreamReader(stream))
            {
                responseText = reader.ReadToEnd();
            }

            return responseText;
        }

        /// <summary>
        /// Yields an empty string after the delay; callers get no replacement loyalty URL.
        /// </summary>
        public async Task<string> GetActualLoyaltyUrl(string serverMpToken, string applicationVersion, string companyId, CancellationToken token)
        {
            await Task.Delay(_rnd.Next(1000, 3000));

            return string.Empty;
        }

        /// <summary>
        /// Paging is imitated crudely: the first page holds all three records and later pages are
        /// empty. Take and the date range are ignored.
        /// </summary>
        public async Task<IEnumerable<BonusDTO>> GetBonusGroupsAsync(int? skip, int? take, DateTime? from, DateTime? to, string loyaltyUrl, string loyaltyToken, string companyId, CancellationToken token)
        {
            await Task.Delay(_rnd.Next(1000, 3000));

            // Any positive skip ends the list. Example: skip 0 or null returns three records, skip
            // 20 returns none, so a pager asking for more stops after one page.
            if (skip.HasValue && skip.Value > 0)
                return Enumerable.Empty<BonusDTO>();

            // Three transactions with consecutive timestamps one second apart: a sale accrual of
            // 9, a sale deduction of 5 and a standalone accrual of 15 that alone has an expiry
            // time set.
            return new List<BonusDTO>
            {
                new BonusDTO
                {
                    // ChequeID values 1 to 3 match no cheque in particular; GetCheque returns the
                    // same cheque whatever id it is given.
                    ChequeID = 1,
                    DateTime = new DateTime(2019, 1, 1, 12, 0, 0),
                    Type = TransactionType.SALE_CHEQUE_INC,
                    Bonus = 9,
                },

                new BonusDTO
                {
                    ChequeID = 2,
                    DateTime = new DateTime(2019, 1, 1, 12, 0, 1),
                    Type = TransactionType.SALE_CHEQUE_DEC,
                    Bonus = 5,
                },

                new BonusDTO
                {
                    ChequeID = 3,
                    DateTime = new DateTime(2019, 1, 1, 12, 0, 2),
                    Type = TransactionType.INC,
                    Bonus = 15,
                    ValidDateTime = new DateTime(2100, 1, 1, 12, 0, 1)
                }
            };
        }

        /// <summary>
        /// Same three records as GetBonusGroupsAsync, but with no paging check and with fromDate
        /// and toDate ignored, so every period shows identical history.
        /// </summary>
        public async Task<IEnumerable<BonusDTO>> GetBonusesForPeriodAsync(DateTime? fromDate, DateTime? toDate, string loyaltyUrl, string loyaltyToken, string companyId, CancellationToken token)
        {
            await Task.Delay(_rnd.Next(1000, 3000));

            // A new list is built on every call, so a caller may modify the result without
            // affecting later calls.
            return new List<BonusDTO>
            {
                new BonusDTO
                {
                    ChequeID = 1,
                    DateTime = new DateTime(2019, 1, 1, 12, 0, 0),
                    Type = TransactionType.SALE_CHEQUE_INC,
                    Bonus = 9,
                },

                new BonusDTO
                {
                    ChequeID = 2,
                    DateTime = new DateTime(2019, 1, 1, 12, 0, 1),
                    Type = TransactionType.SALE_CHEQUE_DEC,
                    Bonus = 5,
                },

                new BonusDTO
                {
                    ChequeID = 3,
                    DateTime = new DateTime(2019, 1, 1, 12, 0, 2),
                    Type = TransactionType.INC,
                    Bonus = 15,
                    ValidDateTime = new DateTime(2100, 1, 1, 12, 0, 1)
                }
            };
        }

        /// <summary>
        /// An empty sequence means no bonuses are shown as about to expire.
        /// </summary>
        public async Task<IEnumerable<BurningBonusDTO>> GetBurningBonuses(string loyaltyUrl, string loyaltyToken, string companyId, CancellationToken token)
        {
            await Task.Delay(_rnd.Next(1000, 3000));

            return Enumerable.Empty<BurningBonusDTO>();
        }

        /// <summary>
        /// One active card that can both accrue and pay bonuses and has an expiry far in the
        /// future, so card-dependent screens have something to show.
        /// </summary>
        public async Task<IEnumerable<CardDTO>> GetCards(string loyaltyUrl, string loyaltyToken, string companyId, CancellationToken token)
        {
            await Task.Delay(_rnd.Next(1000, 3000));

            return new List<CardDTO>
            {
                new CardDTO
                {
                    // The same number is shown by every caller; BindCardByUser and BlockCard do
                    // not alter this card.
                    Number = "1003000000062",
                    ActivationDate = new DateTime(2019, 1, 1, 12, 0, 0),
                    ExpirationDate = new DateTime(2100, 1, 1, 12, 0, 0),
                    ID = 165,
                    IsActive = true,
                    CanAccrualBonuses = true,
                    CanPayBonuses = true,
                    IsBlocked = false
                }
            };
        }

        /// <summary>
        /// Builds three favorite categories whose descriptions come from embedded text files,
        /// paired with display names held in code.
        /// </summary>
        public async Task<FavoriteCategoriesDTO> GetCategoriesAsync(string loyaltyUrl, string loyaltyToken, string companyId, CancellationToken token)
        {
            await Task.Delay(_rnd.Next(1000, 3000));

            // Each tuple pairs a resource file name (Item1) with the display name (Item2); adding
            // a tuple requires embedding a matching .txt resource.
            var selectedCategories = new List<(string, string)>
            {
                ("demoFavoriteCategoryOne", "Свежие овощи и фрукты"),
                ("demoFavoriteCategoryTwo", "Хлеб"),
                ("demoFavoriteCategoryThree", "Вода")
            };

            // Pre-incremented below, so IDs start at 1: the three categories get IDs 1, 2 and 3 in
            // list order.
            int index = 0;
            var currentCategories = new List<FavoriteCategoryDTO>();
            foreach (var category in selectedCategories)
            {
                // As with the other resource reads, a missing file yields a null stream and the
                // StreamReader constructor throws, failing the whole call rather than one
                // category.
                var stream = _assembly.GetManifestResourceStream($"{_assemblyName}.Resources.{category.Item1}.txt");
                var responseText = string.Empty;
                using (var reader = new StreamReader(stream))
                {
                    responseText = reader.ReadToEnd();
                }

                // All categories share the same validity window, from a fixed past moment to a
                // far-future one.
                currentCategories.Add(new FavoriteCategoryDTO
                {
                    ID = ++index,
                    Name = category.Item2,
                    DateFrom = new DateTime(2019, 1, 1, 12, 0, 0),
                    DateTo = new DateTime(2100, 1, 1, 12, 0, 0),
                    Description = responseText
                });
            }

            // MaxCategoriesCount is 2 while three categories are returned, letting the UI show
            // that the customer can pick only part of the list; SaveCategories does not keep the
            // choice.
            return new FavoriteCategoriesDTO
            {
                MaxCategoriesCount = 2,
                Categories = currentCategories
            };
        }

        /// <summary>
        /// chequeId is ignored: every request gets the same cheque with ID 1 and two lines.
        /// </summary>
        public async Task<ChequeDTO> GetCheque(long chequeId, string loyaltyUrl, string loyaltyToken, string companyId, CancellationToken token)
        {
            await Task.Delay(_rnd.Next(1000, 3000));

            // The header figures are small literals chosen independently of the lines, so totals
            // are not sums of the line amounts.
            return new ChequeDTO
            {
                ID = 1,
                StoreName = "Магазин на набережной",
                DateTime = new DateTime(2019, 1, 1, 12, 0, 0),
                Amount = 1,
                Bonus = new ChequeBonusDTO
                {
                    ID = 1,
                    Dec = 1,
                    Inc = 2,
                    Pay = 3
                },
                Discounts = new ChequeDiscountDTO
                {
                    Amount = 4,
                    Bonus = 5,
                    Money = 6
                },
                Payment = 4,
                PaymentGiftCard = 5,
                Type = ChequeTypes.Sale,
                ChequeLines = new List<ChequeLineDTO>
                {
                    new ChequeLineDTO
                    {
                        // Fractional quantity 5.654 exercises decimal formatting for weighed goods
                        // alongside the whole-number quantity on the second line.
                        Name = "Сосиски молочные",
                        Quantity = 5.654M,
                        Discounts = new ChequeDiscountDTO
                        {
                            Money = 23.4M,
                            Bonus = 2,
                            Amount = 10.76M
                        },
                        Amount = 10.76M,
                        Discount = 2.64M,
                        Payment = 5.76M
                    },

                    new ChequeLineDTO
                    {
                        Name = "Хлеб ржаной",
                        Quantity = 3M,
                        Discounts = new ChequeDiscountDTO
                        {
                            Money = 54.32M,
                            Bonus = 1,
                            Amount = 34.1M
                        },
                        Amount = 34.12M,
                        Discount = 6.54M,
                        Payment = 74.2M
                    }
                }
            };
        }

        /// <summary>
        /// Same paging imitation as GetBonusGroupsAsync: a single cheque on the first page, nothing
        /// once skip is positive. cardId, take and the dates are ignored.
        /// </summary>
        public async Task<IEnumerable<ModernChequeRefDTO>> GetChequeGroupsAsync(long? cardId, int? skip, int? take, DateTime? from, DateTime? to, string loyaltyUrl, string loyaltyToken, string companyId, CancellationToken token)
        {
            await Task.Delay(_rnd.Next(1000, 3000));

            // Example: skip null or 0 returns the one cheque; skip 10 returns an empty sequence,
            // ending the list.
            if (skip.HasValue && skip.Value > 0)
                return Enumerable.Empty<ModernChequeRefDTO>();

            return new List<ModernChequeRefDTO>
            {
                new ModernChequeRefDTO
                {
                    // Id 1 matches the ID of the cheque GetCheque returns, so opening this entry
                    // shows consistent data.
                    Id = 1,
                    StoreAddress = "Магазин на набережной",
                    DateTime = new DateTime(2019, 1, 1, 12, 0, 0),
                    Type = ChequeTypes.Sale,
                    Amount = 123.67M,
                    PaidMoney = 87.34M,
                    Discount = 42.47M,
                    AccrualBonus = 4
                }
            };
        }

        /// <summary>
        /// Returns the same single cheque as the first page of GetChequeGroupsAsync; cardId and the
        /// period do not filter anything.
        /// </summary>
        public async Task<IEnumerable<ModernChequeRefDTO>> GetChequesForPeriodAsync(long? cardId, DateTime? fromDate, DateTime? toDate, string loyaltyUrl, string loyaltyToken, string companyId, CancellationToken token)
        {
            await Task.Delay(_rnd.Next(1000, 3000));

            return new List<ModernChequeRefDTO>
            {
                new ModernChequeRefDTO
                {
                    Id = 1,
                    StoreAddress = "Магазин на набережной",
                    DateTime = new DateTime(2019, 1, 1, 12, 0, 0),
                    Type = ChequeTypes.Sale,
                    Amount = 123.67M,
                    PaidMoney = 87.34M,
                    Discount = 42.47M,
                    AccrualBonus = 4
                }
            };
        }

        /// <summary>
        /// Returns one coupon whose message body is read from an embedded text resource; the
        /// subject and date are literals.
        /// </summary>
        public async Task<IEnumerable<CouponDTO>> GetCoupons(string loyaltyUrl, string loyaltyToken, string companyId, CancellationToken token)
        {
            await Task.Delay(_rnd.Next(1000, 3000));
            // A missing resource gives a null stream, and the StreamReader constructor then
            // throws.
            var stream = _assembly.GetManifestResourceStream($"{_assemblyName}.Resources.demoCoupons.txt");
            var responseText = string.Empty;
            using (var reader = new StreamReader(stream))
            {
                responseText = reader.ReadToEnd();
            }

            // ID 1 is the only coupon ID a caller can receive.
            var coupon = new CouponDTO
            {
                ID = 1,
                DateTime = new DateTime(2019, 1, 1, 12, 0, 0),
                Subject = "Подарочный купон",
                Message = responseText
            };

            return new List<CouponDTO>
            {
                coupon
            };
        }

        /// <summary>
        /// Every figure is 1, with a currency sign string, which is enough to populate the
        /// indicator view with non-zero values.
        /// </summary>
        public async Task<IndicatorDTO> GetIndicator(string loyaltyUrl, string loyaltyToken, string companyId, CancellationToken token)
        {
            await Task.Delay(_rnd.Next(1000, 3000));

            return new IndicatorDTO
            {
                Amount = 1,
                Inc = 1,
                Rate = 1,
                CurrencySign = "Р",
                SavedMoneyAmount = 1
            };
        }

        /// <summary>
        /// Waits longer than the other methods and picks one of two name sets at random, so loading
        /// indicators and list refreshes can be observed. areaId is ignored.
        /// </summary>
        public async Task<IEnumerable<LocalityDTO>> GetLocality(long areaId, string loyaltyUrl, string loyaltyToken, string companyId, CancellationToken token)
        {
            // Next(5000, 8000) gives 5000 to 7999 milliseconds.
            await Task.Delay(_rnd.Next(5000, 8000));

            // Next(1, 9) returns 1 to 8; four of those eight values are even, so each call has an
            // even chance of either set. Example: a draw of 6 gives true and the first name of
            // each pair.
            var randomized = _rnd.Next(1, 9) % 2 == 0;

            // IDs 1 to 3 stay the same in both sets; only the names change, so a selection by ID
            // remains valid across calls.
            return new List<LocalityDTO>
            {
                new LocalityDTO
                {
                    Id = 1,
                    Name = randomized ? "Сан-Франциско" : /*Demo data... do not localize */"Нью-Йорк"
                },
                new LocalityDTO
                {
                    Id = 2,
                    Name = randomized ? "Париж" : /*Demo data... do not localize */"Лион"
                },
                new LocalityDTO
                {
                    Id = 3,
                    Name = randomized ? "Москва" : /*Demo data... do not localize */"Владивосток"
                }
            };
        }

        /// <summary>
        /// One notification dated ten days before the current time, so its age is always the same
        /// relative to now.
        /// </summary>
        public async Task<IEnumerable<NotificationRefDTO>> GetNotifications(string loyaltyUrl, string loyaltyToken, string companyId, CancellationToken token)
        {
            await Task.Delay(_rnd.Next(1000, 3000));

            return new List<NotificationRefDTO>
            {
                new NotificationRefDTO
                {
                    // ID 1 is the only notification; the read-status and delete calls do not
                    // change it.
                    ID = 1,
                    DateTime = DateTime.Now.AddDays(-10),
                    Subject = "Добро пожаловать!"
                }
            };
        }

        /// <summary>
        /// id is ignored; every notification shows the same welcome text in Wrapped.
        /// </summary>
        public async Task<NotificationContentDTO> GetNotificationContent(string loyaltyUrl, string loyaltyToken, string companyId, long id, CancellationToken token)
        {
            await Task.Delay(_rnd.Next(1000, 3000));

            return new NotificationContentDTO
            {
                Wrapped = "Рады приветствовать вас в нашем мобильном приложении! Заходите почаще!"
            };
        }
        /// <summary>
        /// objectId is ignored. Because DateTime.Now is read on each call, the date matches
        /// GetNotifications only to the extent both calls happen close together.
        /// </summary>
        public async Task<NotificationDTO> GetNotification(string loyaltyUrl, string loyaltyToken, string companyId, long objectId, CancellationToken token)
        {
            await Task.Delay(_rnd.Next(1000, 3000));

            return new NotificationDTO
            {
                ID = 1,
                DateTime = DateTime.Now.AddDays(-10),
                Subject = "Добро пожаловать!",
                Message = "Рады приветствовать вас в нашем мобильном приложении! Заходите почаще!"
            };
        }

        /// <summary>
        /// Wraps the text of one embedded resource as the single offer of a single promotion with
        /// ID 1.
        /// </summary>
        public async Task<IEnumerable<PromotionProgramOfferDTO>> GetOffers(string loyaltyUrl, string loyaltyToken, string companyId, CancellationToken token)
        {
            await Task.Delay(_rnd.Next(1000, 3000));

            // A missing resource gives a null stream, and the StreamReader constructor then
            // throws.
            var stream = _assembly.GetManifestResourceStream($"{_assemblyName}.Resources.demoOffers.txt");
            var responseText = string.Empty;
            using (var reader = new StreamReader(stream))
            {
                responseText = reader.ReadToEnd();
            }

            // The whole file becomes one entry in Offers; it is not split into separate offers.
            var promotion = new PromotionProgramOfferDTO
            {
                ID = 1,
                Offers = new List<string>
                    {
                        responseText
                    }
            };

            return new List<PromotionProgramOfferDTO>
            {
                promotion
            };
        }

        /// <summary>
        /// Completes at once with no delay, unlike most methods here, and reports no points.
        /// </summary>
        public Task<IEnumerable<PointDTO>> GetPoints(string loyaltyUrl, string loyaltyToken, string companyId, CancellationToken token)
        {
            return Task.FromResult(Enumerable.Empty<PointDTO>());
        }

        /// <summary>
        /// The code is a fixed literal shown as a QR code with a 60-second countdown; cardNumber is
        /// ignored, so every card gets the same code.
        /// </summary>
        public async Task<OneTimeCodeDTO> GetOneTimeCode(string loyaltyUrl, string loyaltyToken, string companyId, string cardNumber, CancellationToken token)
        {
            await Task.Delay(_rnd.Next(1000, 3000));

            return new OneTimeCodeDTO
            {
                Code = "DemoCode",
                CodeType = CodeFormat.QR_CODE,
                CountDown = 60
            };
        }

        /// <summary>
        /// Four profile properties: three strings, one of them read-only, and one choice-type
        /// property with three options. SaveProfileProperties does not change what is returned
        /// here.
        /// </summary>
        public async Task<IEnumerable<PropertyDTO>> GetProfileProperties(string loyaltyUrl, string loyaltyToken, string companyId, CancellationToken token)
        {
            await Task.Delay(_rnd.Next(1000, 3000));

            // A fresh list is built per call, so edits a caller makes to these objects never reach
            // later calls.
            return new List<PropertyDTO>
            {
                new PropertyDTO
                {
                    // The IDs are strings. "LastName", "SecondName" and "AdministrativeArea" are
                    // the named keys the profile looks for, and the last is the only Enum-type
                    // property, with its choices in Values.
                    Id = "1",
                    Name = "Имя",
                    Value = "Иван",
                    Type = PropertyTypes.String
                },
                new PropertyDTO
                {
                    Id = "LastName",
                    Name = "Фамилия",
                    Value = "Петров",
                    Type = PropertyTypes.String
                },
                new PropertyDTO
                {
                    Id = "SecondName",
                    Name = "Отчество",
                    Value = "Сергеевич",
                    Type = PropertyTypes.String,
                    ReadOnly = true
                },
                new PropertyDTO
                {
                    Id = "AdministrativeArea",
                    Name = "Регион",
                    Type = PropertyTypes.Enum,
                    Values =
                    new List<PropertyValueDTO>
                    {
                        new PropertyValueDTO
                        {
                            // Option IDs 1 to 3 are numbers, while property IDs are strings.
                            Id = 1,
                            Name = "США"
                        },
                        new PropertyValueDTO
                        {
                            Id = 2,
                            Name = "Франция"
                        },
                        new PropertyValueDTO
                        {
                            Id = 3,
                            Name = "Россия"
                        }
                    }
                }
            };
        }

        /// <summary>
        /// Both flags are true, so screens gated by these settings are shown in demo mode.
        /// </summary>
        public async Task<SettingsDTO> GetSettingsAsync(string loyaltyUrl, string loyaltyToken, string companyId, CancellationToken token)
        {
            await Task.Delay(_rnd.Next(1000, 3000));

            return new SettingsDTO
            {
                IsVisibleCoupons = true,
                IsVisibleFavoriteItems = true
            };
        }

        /// <summary>
        /// storeId is ignored; every store lists the same three properties.
        /// </summary>
        public async Task<IEnumerable<StorePropertyDTO>> GetStoreProperties(long storeId, string loyaltyUrl, string loyaltyToken, string companyId, CancellationToken token)
        {
            await Task.Delay(_rnd.Next(1000, 3000));

            return new List<StorePropertyDTO>
            {
                new StorePropertyDTO
                {
                    Id = 1,
                    Name = "Режим работы",
                    Value = "Да"
                },

                new StorePropertyDTO
                {
                    Id = 2,
                    Name = "Отдел",
                    Value = "Продукты"
                },

                new StorePropertyDTO
                {
                    Id = 3,
                    Name = "Категория",
                    Value = "Все"
                },
            };
        }

        /// <summary>
        /// Three fixed stores; the user's location and withAddress do not affect the result, and
        /// addresses are always filled in.
        /// </summary>
        public async Task<IEnumerable<StoreDTO>> GetStoresByUserLocationAsync(bool withAddress, string loyaltyUrl, string loyaltyToken, string companyId, CancellationToken token)
        {
            await Task.Delay(_rnd.Next(1000, 3000));
            return new List<StoreDTO>
            {
                new StoreDTO
                {
                    // MapX holds the latitude-like value and MapY the longitude-like one, as
                    // decimals with six fractional digits.
                    ID = 1,
                    Name = "Магазин на набережной",
                    Address = "Москва, Примерная площадь, д.1",
                    MapX = 55.798567M,
                    MapY = 37.630523M
                },

                new StoreDTO
                {
                    ID = 2,
                    Name = "Магазин на рынке",
                    Address = "Москва, ул. Образцовая 3 к1",
                    MapX = 55.791131M,
                    MapY = 37.584314M
                },

                new StoreDTO
                {
                    ID = 3,
                    Name = "Магазин на Авиационной",
                    Address = "Тестовая улица 7",
                    MapX = 55.809817M,
                    MapY = 37.454069M
                }
            };
        }

        /// <summary>
        /// Terms of use come from an embedded text resource; the version and company arguments are
        /// ignored.
        /// </summary>
        public async Task<string> GetTermsOfUse(string applicationVersion, string companyId, CancellationToken token)
        {
            await Task.Delay(_rnd.Next(1000, 3000));
            // A missing resource gives a null stream, and the StreamReader constructor then
            // throws.
            var stream = _assembly.GetManifestResourceStream($"{_assemblyName}.Resources.demoTermsOfUse.txt");
            var responseText = string.Empty;
            using (var reader = new StreamReader(stream))
            {
                responseText = reader.ReadToEnd();
            }

            return responseText;
        }

        /// <summary>
        /// Always reports true after the delay, so no update prompt is triggered by this service.
        /// </summary>
        public async Task<bool> GetUpToDateBuildInfo(string serverMpToken, string applicationVersion, string companyId, CancellationToken token)
        {
            await Task.Delay(_rnd.Next(1000, 3000));

            return true;
        }

        /// <summary>
        /// Mirrors CheckPhoneNumber but with a LifeTime of 600 instead of 120; nothing enforces
        /// either value.
        /// </summary>
        public async Task<VerificationCodeDTO> GetPasswordVerificationCodeAsync(string loyaltyUrl, string loyaltyToken, string companyId, CancellationToken token)
        {
            await Task.Delay(_rnd.Next(1000, 3000));

            return new VerificationCodeDTO
            {
                LifeTime = 600,
                TryCountVerification = 3,
            };
        }

        /// <summary>
        /// The chosen category IDs are discarded; GetCategoriesAsync keeps returning the same list.
        /// </summary>
        public Task SaveCategories(IEnumerable<long> categories, string loyaltyUrl, string loyaltyToken, string companyId, CancellationToken token)
        {
            return Task.Delay(_rnd.Next(1000, 3000));
        }

        /// <summary>
        /// The submitted values are discarded; GetProfileProperties keeps returning the original
        /// values.
        /// </summary>
        public Task SaveProfileProperties(IEnumerable<UploadingPropertyDTO> properties, string loyaltyUrl, string loyaltyToken, string companyId, CancellationToken token)
        {
            return Task.Delay(_rnd.Next(1000, 3000));
        }

        /// <summary>
        /// Has no cancellation token in its signature and simply waits; the messaging token is not
        /// stored.
        /// </summary>
        public Task SendMessagingToken(string serverMpToken, string hardwareSerial, string platformType, string messagingToken, string companyId)
        {
            return Task.Delay(_rnd.Next(1000, 3000));
        }

        /// <summary>
        /// Only waits; the notification is not marked read anywhere.
        /// </summary>
        public Task SetNotificationsReadStatus(long notificationId, string loyaltyUrl, string loyaltyToken, string companyId, CancellationToken token)
        {
            return Task.Delay(_rnd.Next(1000, 3000));
        }

        /// <summary>
        /// The password and authorization token are discarded, so there is no password to check
        /// against later.
        /// </summary>
        public Task UpdatePasswordAsync(string password, string authorizationToken, string loyaltyUrl, string loyaltyToken, string companyId, CancellationToken token)
        {
            return Task.Delay(_rnd.Next(1000, 3000));

        }

        /// <summary>
        /// The counters are discarded after the wait.
        /// </summary>
        public Task UploadCounters(string serverMpToken, string applicationVersion, CountersDTO counters, string companyId, CancellationToken token)
        {
            return Task.Delay(_rnd.Next(1000, 3000));
        }

        /// <summary>
        /// Accepts any properties and promotion code and returns only a fixed loyalty token string.
        /// </summary>
        public async Task<SuccessRegistrationDTO> UploadRegistrationProperties(string serverMpToken, string loyaltyRegistrationToken, string promotionCode, string applicationVersion, IEnumerable<UploadingPropertyDTO> properties, string companyId, CancellationToken token)
        {
            await Task.Delay(_rnd.Next(1000, 3000));
            return new SuccessRegistrationDTO
            {
                LoyaltyToken = "00000000-0000-0000-0000-000000000000",
            };
        }

        /// <summary>
        /// Yields null after the delay, like the virtual card variant.
        /// </summary>
        public async Task<CardVerificationDTO> GetPhysicalCardVerificationAsync(string cardNumber, string loyaltyUrl, string loyaltyToken, string companyId, CancellationToken token)
        {
            await Task.Delay(_rnd.Next(1000, 3000));
            return null;
        }

        /// <summary>
        /// Completes without checking verificationValue, so any entered value is accepted.
        /// </summary>
        public Task CheckPhysicalCardVerificationValueAsync(string cardNumber, string verificationValue, string loyaltyUrl, string loyaltyToken, string companyId, CancellationToken token)
        {
            return Task.Delay(_rnd.Next(1000, 3000));
        }

        /// <summary>
        /// Yields null after the delay instead of a verification result.
        /// </summary>
        public async Task<CardVerificationDTO> SetPhysicalCardBindingAgreementAsync(string cardNumber, string loyaltyUrl, string loyaltyToken, string companyId, CancellationToken token)
        {
            await Task.Delay(_rnd.Next(1000, 3000));
            return null;
        }

        /// <summary>
        /// Three areas, of which only the first is marked domestic.
        /// </summary>
        public async Task<IEnumerable<AreaDTO>> GetAreas(string loyaltyUrl, string loyaltyToken, string companyId, CancellationToken token)
        {
            await Task.Delay(_rnd.Next(1000, 3000));

            return new List<AreaDTO>
            {
                new AreaDTO
                {
                    // Area IDs 1 to 3 are passed back by callers to GetLocality and
                    // GetStoresByAreaAsync, which ignore them.
                    Id = 1,
                    Name = "Регион один",
                    IsDomestic = true
                },

                new AreaDTO
                {
                    Id = 2,
                    Name = "Регион два",
                    IsDomestic = false
                },

                new AreaDTO
                {
                    Id = 3,
                    Name = "Регион три",
                    IsDomestic = false
                }
            };
        }

        /// <summary>
        /// Returns the same three stores as GetStoresByUserLocationAsync whatever areaId is given.
        /// </summary>
        public async Task<IEnumerable<StoreDTO>> GetStoresByAreaAsync(bool withAddress, long areaId, string loyaltyUrl, string loyaltyToken, string companyId, CancellationToken token)
        {
            await Task.Delay(_rnd.Next(1000, 3000));
            return new List<StoreDTO>
            {
                new StoreDTO
                {
                    ID = 1,
                    Name = "Магазин на набережной",
                    Address = "Москва, Примерная площадь, д.1",
                    MapX = 55.798567M,
                    MapY = 37.630523M
                },

                new StoreDTO
                {
                    ID = 2,
                    Name = "Магазин на рынке",
                    Address = "Москва, ул. Образцовая 3 к1",
                    MapX = 55.791131M,
                    MapY = 37.584314M
                },

                new StoreDTO
                {
                    ID = 3,
                    Name = "Магазин на Авиационной",
                    Address = "Тестовая улица 7",
                    MapX = 55.809817M,
                    MapY = 37.454069M
                }
            };
        }

        /// <summary>
        /// The id is not recorded; the wait is the only effect.
        /// </summary>
        public Task SetPushNotificationReceivedStatus(string id, string loyaltyUrl, string loyaltyToken, string companyId, CancellationToken token)
        {
            return Task.Delay(_rnd.Next(1000, 3000));
        }

        /// <summary>
        /// Always empty, so choosing a locality never shows stores, unlike choosing an area.
        /// </summary>
        public async Task<IEnumerable<StoreDTO>> GetStoresByLocalityAsync(bool withAddress, long localityId, string loyaltyUrl, string loyaltyToken, string companyId, CancellationToken token)
        {
            await Task.Delay(_rnd.Next(1000, 3000));

            return Enumerable.Empty<StoreDTO>();
        }

        /// <summary>
        /// Reports every endpoint as reachable, including an empty or malformed address.
        /// </summary>
        public async Task<bool> CheckAliveAsync(string endpointAddress)
        {
            await Task.Delay(_rnd.Next(1000, 3000));

            return true;
        }

        /// <summary>
        /// Always empty, unlike the location and area queries, which return three stores.
        /// </summary>
        public async Task<IEnumerable<StoreDTO>> GetAllStoresAsync(bool withAddress, string loyaltyUrl, string loyaltyToken, string companyId, CancellationToken token)
        {
            await Task.Delay(_rnd.Next(1000, 3000));

            return Enumerable.Empty<StoreDTO>();
        }

        /// <summary>
        /// Has no cancellation token; any store and item code gets the same result, with prices as
        /// strings.
        /// </summary>
        public async Task<PricecheckerResultDTO> CheckPriceAsync(string loyaltyUrl, string loyaltyToken, string companyId, string storeUid, string itemCode)
        {
            await Task.Delay(_rnd.Next(1000, 3000));

            return new PricecheckerResultDTO
            {
                Description = "Some description",
                Name = "Some name",
                GiftPrice = "123",
                OrdinaryPrice = "321",
            };
        }

        /// <summary>
        /// No feedback reasons are offered.
        /// </summary>
        public async Task<IEnumerable<FeedbackReasonDTO>> GetFeedbackReasonsAsync(string loyaltyUrl, string loyaltyToken, string companyId, CancellationToken token)
        {
            await Task.Delay(_rnd.Next(1000, 3000));

            return Enumerable.Empty<FeedbackReasonDTO>();
        }

        /// <summary>
        /// The feedback is discarded after the wait.
        /// </summary>
        public Task UploadFeedbackAsync(string loyaltyUrl, string loyaltyToken, string companyId, FeedbackDTO feedback, CancellationToken token)
        {
            return Task.Delay(_rnd.Next(1000, 3000));
        }

        /// <summary>
        /// The evaluation, reason and comment are all discarded.
        /// </summary>
        public Task EvaluateProductAsync(string loyaltyUrl, string loyaltyToken, string companyId, long chequeId, long productId, byte evaluation, byte lowEvaluationReason, string commentt, CancellationToken cancellationToken)
        {
            return Task.Delay(_rnd.Next(1000, 3000));
        }

        /// <summary>
        /// Completes immediately with fixed totals; the period and card arguments do not influence
        /// them.
        /// </summary>
        public Task<ReportDTO> GetReportAsync(string loyaltyUrl, string loyaltyToken, string companyId, CancellationToken cancellationToken, DateTime from, DateTime to, long? discountCardId)
        {
            return Task.FromResult(new ReportDTO
            {
                Amount = 123,
                AmountToPay = 68.54M,
                PaidMoney = 47.23M
            });
        }

        /// <summary>
        /// Both binding activities are reported enabled, so both binding flows are offered,
        /// although their verification calls above yield null.
        /// </summary>
        public Task<CardActivityDTO> GetCardActivityAsync(string loyaltyUrl, string loyaltyToken, string companyId, CancellationToken token)
        {
            return Task.FromResult(new CardActivityDTO
            {
                VirtualCardBindingActivityEnabled = true,
                PhysicalCardBindingActivityEnabled = true
            });
        }

        /// <summary>
        /// Accepts any code and returns a fixed authorization token string that UpdatePasswordAsync
        /// then ignores.
        /// </summary>
        public async Task<PasswordDescriptionDto> CheckPasswordVerificationCodeAsync(string verificationCode, string loyaltyUrl, string loyaltyToken, string companyId, CancellationToken token)
        {
            await Task.Delay(_rnd.Next(1000, 3000));

            return new PasswordDescriptionDto()
            {
                //Demo data... hardcoded value
                AuthorizationToken = "0",
                Description = "There is no special requirements",
            };
        }

        /// <summary>
        /// Returns a default-constructed CaptchaModel, so every captcha setting holds whatever
        /// default that type assigns.
        /// </summary>
        public async Task<CaptchaModel> UseCaptchaConfig(string applicationVersion, string companyId, CancellationToken token)
        {
            await Task.Delay(_rnd.Next(1000, 3000));
            return new CaptchaModel();
        }
    }
}
