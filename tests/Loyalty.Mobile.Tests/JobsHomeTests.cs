using System;
using System.Globalization;
using System.Threading;
using Loyalty.Mobile.JALLEVIO.Droid.DependencyServices;
using Loyalty.Mobile.ViewModels;
using Loyalty.Mobile.Views;
using Xamarin.Forms;
using Xunit;

namespace Loyalty.Mobile.Tests
{
    /// <summary>
    /// The jobs of home, my card, cards, history, receipts and the app update, through the app
    /// from its start, signed in as the seeded member.
    /// </summary>
    public class JobsHomeTests
    {
        [Fact]
        public void HomeShowsBalanceOffersAndUnreadCountAndRefreshes()
        {
            using var app = AppSession.SignedInMember();
            app.WaitFor("Двойные бонусы на выпечку");
            Assert.Contains("Бонусные баллы", app.Screen);
            // The unread badge under the title (a push test may have read one of the seeded two).
            Assert.Matches(@"(?m)^\s*2  [12]$", app.Screen);
            app.Run("pull");
            app.WaitFor("4760");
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
        public void CardsShowTheCardAndTheBonusSummary()
        {
            using var app = AppSession.SignedInMember();
            app.Tap("Ещё");
            app.Tap("Карты");
            app.WaitFor("2000000000015");
            Assert.Contains("Доступно", app.Screen);
            Assert.Contains("Сгорело", app.Screen);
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
            app.WaitFor("К оплате 36,000.00 сум +360");
            app.Tap("К оплате 36,000.00 сум +360");
            app.WaitFor("ЧАЙ ЗЕЛЁНЫЙ 100 Г");
            // The receipt hides its panels once it has been laid out, 0.8 s after it opens.
            Thread.Sleep(1500);
            app.Tap("ЧАЙ ЗЕЛЁНЫЙ 100 Г");
            app.WaitFor("Отправить оценку");
            Assert.Contains("Комментарий", app.Screen);

            // One star (the first after the product's name) asks why; the picker offers the reasons.
            app.Run($"tap {app.Number("Чай зелёный 100 г", 1)}");
            app.WaitFor("Что не понравилось?");
            app.Tap("Что не понравилось?");
            app.WaitFor("Выберите причину");
            Assert.Contains("Слишком дорого", app.Screen);
            app.Tap("Выбрать");
            app.WaitFor("Отправить оценку");
            app.Tap("Отправить оценку");
            app.WaitFor("Оценка отправлена");
            app.Tap("ОК");

            // The receipt has kept its back arrow (above its total), which closes it.
            app.Run($"tap {app.Number("К оплате", -1)}");
            app.WaitGone("ЧАЙ ЗЕЛЁНЫЙ 100 Г");
        }

        [Fact]
        public void AnotherMonthOfTheHistoryShowsItsReceipts()
        {
            using var app = AppSession.SignedInMember();
            app.Tap("chart.png");
            app.WaitFor("К оплате 36,000.00 сум +360");
            // The month of cheque 1001 of the seed, 40 days ago (a month of this year shows without its year).
            var month = DateTime.Today.AddDays(-40);
            app.Tap(month.ToString("MMMM", new CultureInfo("ru-RU")) + (month.Year == DateTime.Today.Year ? "" : month.ToString(" yyyy")));
            app.WaitFor("К оплате 28,500.00 сум +285");
        }

        [Fact]
        public void UpdateViewOpensWithTheBrandTemplate()
        {
            TestPlatformServices.Install();
            var provider = new CustomerProvider();
            var view = new ApplicationUpdateView { BindingContext = new ApplicationUpdateViewModel(null, null, provider) };
            Assert.Same(provider.AppUpdateTemplate, ((ContentView)view.FindByName("MainContentView")).ControlTemplate);
        }
    }
}
