using System;
using System.Globalization;
using System.Threading;
using Xunit;

namespace Loyalty.Mobile.Tests
{
    /// <summary>
    /// The jobs of home, my card, cards, history, receipts and the app update, through the app
    /// from its start, signed in as the seeded member.
    /// </summary>
    public class JobsHomeTests
    {
        private const string StorePageAsked = "GET /store/apps/details?id=com.brightleaf.loyalty&hl=en -> 200";

        /// <summary>The month's name in the history's list of months (a month of this year shows without its year).</summary>
        private static string Month(DateTime month) => month.ToString("MMMM", new CultureInfo("ru-RU")) + (month.Year == DateTime.Today.Year ? "" : month.ToString(" yyyy"));

        /// <summary>The month of cheques 1003 and 1004 of the seed, a day ago: the current month but on its first day.</summary>
        private static readonly string Yesterday = Month(DateTime.Today.AddDays(-1));

        [Fact]
        public void HomeShowsBalanceOffersAndUnreadCountAndRefreshes()
        {
            var storeAsked = AppSession.ServerPrinted(StorePageAsked);
            using var app = AppSession.SignedInMember();
            app.WaitFor("Двойные бонусы на выпечку");
            Assert.Contains("Бонусные баллы", app.Screen);
            // The unread badge under the title (a push test may have read one of the seeded two).
            Assert.Matches(@"(?m)^\s*2  [12]$", app.Screen);
            app.Run("pull");
            app.WaitFor("4760");

            // The store offers the app's own version: Home stays, with no update (it would follow the store's answer by a second).
            Assert.True(AppSession.ServerPrinted(StorePageAsked) > storeAsked);
            Thread.Sleep(1000);
            Assert.DoesNotContain("Обновите приложение", app.Run("screen"));
        }

        [Fact]
        public void MyCardShowsTheDrawnCodeWithItsCountdownAtFullBrightnessFromItsTabAndFromHome()
        {
            using var app = AppSession.SignedInMember();
            app.Tap("Моя карта");
            app.WaitFor("[image]");
            app.WaitFor("Код обновится через");
            Assert.Contains("[brightness 1]", app.Screen);
            app.Tap("Главная");
            Assert.DoesNotContain("[image]", app.Screen);
            Assert.DoesNotContain("[brightness", app.Screen);

            app.Tap("splash_card.png");
            app.WaitFor("[image]");
        }

        [Fact]
        public void TheCodeIsRenewedWhenItsCountdownEnds()
        {
            const string codeAsked = "GET /api/discountCard/onetimecode?number=2000000000015 -> 200";
            using var app = AppSession.SignedInMember();
            app.Tap("Моя карта");
            app.WaitFor("[image]");
            var asked = AppSession.ServerPrinted(codeAsked);
            // The seed's codes live 60 seconds.
            for (var i = 0; i < 80 && AppSession.ServerPrinted(codeAsked) == asked; i++)
                Thread.Sleep(1000);

            Assert.True(AppSession.ServerPrinted(codeAsked) > asked);
            app.WaitFor("[image]");
        }

        [Fact]
        public void CardsShowTheCardAndTheBonusSummaryKeepTheAddButtonAfterAPullAndOpenTheCardsHistory()
        {
            using var app = AppSession.SignedInMember();
            app.Tap("Ещё");
            app.Tap("Карты");
            app.WaitFor("2000000000015");
            Assert.Contains("Доступно", app.Screen);
            Assert.Contains("Сгорело", app.Screen);
            app.Run("pull");
            // Past the button's fade out when the refresh starts.
            Thread.Sleep(1000);
            app.Run("screen");
            app.WaitFor("Добавить карту");

            app.Tap("2000000000015");
            app.Tap(Yesterday);
            app.WaitFor("К оплате 36,000.00 сум +360");
            var month = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);
            string Date(DateTime d) => Uri.EscapeDataString(d.ToString("MM/dd/yyyy HH:mm:ss", CultureInfo.InvariantCulture));
            Assert.True(AppSession.ServerPrinted($"GET /api/cheque/getcheques?discountCardID=1&skip=0&take=10&dtFrom={Date(month)}&dtTo={Date(month.AddMonths(1))} -> 200") > 0);
        }

        [Fact]
        public void CardManagementKeepsAMainCardBlocksACardAndOffersTheSupportCallToUnblockIt()
        {
            using var app = AppSession.SignedInMember("+998935550022", "Оцените товар из чека");
            app.Tap("Ещё");
            app.Tap("Профиль");
            app.Tap("Управление картой");
            app.WaitFor("** ** ** ** *0 039");

            app.Run($"tap {app.Number("основная карта", 1)}");
            Assert.Contains("Нужно выбрать основную карту", app.Screen);
            app.Tap("ОК");
            app.Run($"tap {app.Number("** ** ** ** *0 039", 1)}");
            app.Tap("ОК");
            app.WaitFor("карта заблокирована");
            app.Run($"tap {app.Number("** ** ** ** *0 039", 1)}");
            Assert.Contains("+998712000000", app.Screen);

            Assert.Contains("[launcher] tel:+998712000000", app.Tap("ОК"));
        }

        [Fact]
        public void AReturnInTheHistoryShowsTheReturnedProduct()
        {
            using var app = AppSession.SignedInMember();
            app.Tap("chart.png");
            app.Tap(Yesterday);
            app.WaitFor("Сумма возврата по чеку 18,000.00 сум");
            app.Tap("Сумма возврата по чеку 18,000.00 сум");

            app.WaitFor("ЧАЙ ЗЕЛЁНЫЙ 100 Г");
            Assert.Contains("Самарканд, ул. Регистан, 5", app.Screen);
        }

        [Fact]
        public void HistoryShowsTheMonthReportAndAReceiptWhoseProductCanBeRated()
        {
            using var app = AppSession.SignedInMember();
            app.Tap("chart.png");
            // Cheque 1002 of the seed, 20 days ago.
            app.Tap(Month(DateTime.Today.AddDays(-20)));
            app.WaitFor("К оплате 147,500.00 сум +1475");
            app.Tap("К оплате 147,500.00 сум +1475");
            app.WaitFor("КОФЕ МОЛОТЫЙ 250 Г");
            // The receipt hides its panels once it has been laid out, 0.8 s after it opens.
            Thread.Sleep(1500);

            // A tap on the dimmed page closes the panel; a tap on another line opens it for that line.
            app.Tap("КОФЕ МОЛОТЫЙ 250 Г");
            app.WaitFor("Отправить оценку");
            app.Run($"tap {app.Number("Кофе молотый 250 г", -2)}");
            app.WaitGone("Отправить оценку");
            app.Tap("СЫР ТВЁРДЫЙ 300 Г");
            app.WaitFor("Сыр твёрдый 300 г");
            Assert.Contains("Комментарий", app.Screen);

            // One star (the first after the product's name) asks why; the picker offers the reasons.
            app.Run($"tap {app.Number("Сыр твёрдый 300 г", 1)}");
            app.WaitFor("Что не понравилось?");
            app.Tap("Что не понравилось?");
            app.WaitFor("Выберите причину");
            Assert.Contains("Слишком дорого", app.Screen);
            app.Tap("Выбрать");
            app.WaitFor("Отправить оценку");
            app.Tap("Отправить оценку");
            app.WaitFor("Оценка отправлена");
            app.Tap("ОК");
            app.WaitGone("Отправить оценку");

            // The receipt has kept its back arrow (above its total), which closes it.
            app.Run($"tap {app.Number("К оплате", -1)}");
            app.WaitGone("КОФЕ МОЛОТЫЙ 250 Г");
        }

        [Fact]
        public void AnotherMonthOfTheHistoryShowsItsReceiptsEachAtTheSumItsReceiptShows()
        {
            using var app = AppSession.SignedInMember();
            app.Tap("chart.png");
            // The month of cheque 1001 of the seed, 40 days ago.
            app.Tap(Month(DateTime.Today.AddDays(-40)));
            app.WaitFor("К оплате 28,500.00 сум +285");

            // Cheque 1002, 20 days ago: 154,000 less a discount of 6,500 on the cheese; the 2,000 bonuses paid stay in the sum to pay.
            app.Tap(Month(DateTime.Today.AddDays(-20)));
            app.WaitFor("К оплате 147,500.00 сум +1475");
            app.Tap("К оплате 147,500.00 сум +1475");
            app.WaitFor("58,500.00");
            Assert.True(app.Number("147,500.00") > 0);
        }

        [Fact]
        public void AStoreOfferingANewerVersionOpensTheUpdateWhoseButtonOpensTheAppsStorePage()
        {
            using var app = AppSession.SignedInMember(newerStore: true);
            app.WaitFor("Обновите приложение");
            Assert.Contains("Доступно обновление", app.Screen);

            // The device has no store app, so the store's web page of the package is opened.
            Assert.Matches(@"(?m)^\[open\] http://\S+/store/apps/details\?id=com\.brightleaf\.loyalty$", app.Tap("Обновить"));
        }
    }
}
