using System.Threading;
using Xunit;

namespace Loyalty.Mobile.Tests
{
    /// <summary>
    /// The account jobs through the app from its start: signing in, the profile, the legal documents, leaving and coming back.
    /// </summary>
    public class JobsAccountTests
    {
        private const string Phone = "+998901234567";

        /// <summary>
        /// With code null, the code the server printed for Phone is entered; otherwise each
        /// character of code is tapped as an on-screen key. The same session is returned so a test
        /// can put it straight into a using.
        /// </summary>
        private static AppSession SignIn(AppSession app, string code = null)
        {
            app.Tap("Моя карта");
            // The check box itself (the member's sign-in taps its caption): a finger on it reaches its row.
            app.Run($"tap {app.Number("[ ]")}");
            // Types the number without its first four characters, so "+998901234567" is entered as
            // "901234567".
            app.Type("Введите номер мобильного телефона", Phone.Substring(4));
            app.Tap("Получить код");
            // The server has printed the new code once the code screen shows.
            app.WaitFor("Введите код из СМС");
            if (code == null)
                app.EnterCode(Phone);
            else
                foreach (var digit in code)
                    app.Tap(digit.ToString());
            return app;
        }

        [Fact]
        public void AWrongCodeIsRefusedWithTheAppsMessage()
        {
            // "0000" is tapped in place of the printed code.
            using var app = SignIn(new AppSession(), "0000");

            app.WaitFor("Неверный код подтверждения");
        }

        [Fact]
        public void ARestartStaysSignedInAndShowsTheCardFirst()
        {
            string home;
            // The first session is disposed before the second one starts, so only one device
            // process uses the data folder at a time.
            using (var app = SignIn(new AppSession()))
            {
                app.WaitFor("Главная");
                home = app.Home;
            }
            using var again = new AppSession(home);

            again.WaitFor("Покажите экран кассиру");
        }

        /// <summary>Fills the required fields (the date and region pickers keep their first items) and continues.</summary>
        private static void Register(AppSession app)
        {
            app.Type("Имя", "Дилноза");
            app.Type("Фамилия", "Юсупова");
            // Offset 1 picks the line after the label, which is the picker; Выбрать then keeps the
            // picker's first item.
            app.Run($"tap {app.Number("Дата рождения", 1)}");
            app.Tap("Выбрать");
            app.Run($"tap {app.Number("Регион", 1)}");
            app.Tap("Выбрать");
            app.Tap("Продолжить");
            app.WaitFor("Получение карты");
        }

        [Fact]
        public void ANewPhoneRegistersOnceTheRequiredFieldsAreFilledAndBindsAPlasticCardWithItsCode()
        {
            using var app = AppSession.SignedInMember("+998935550011", "Заполните анкету");
            app.Tap("Продолжить");
            Assert.Contains("Заполните анкету", app.Screen);

            Register(app);
            app.Tap("Добавить карту");
            app.Type("Введите номер карты", "2000000000022");
            app.Tap("Активировать");
            app.WaitFor("Введите проверочный код с оборота карты");
            app.Type("Введите проверочный код с оборота карты", "4321");
            // Occurrence 1 skips the best match for "Активировать" and taps the next one, since
            // the text is on the screen more than once after the code step.
            app.Tap("Активировать", 1);

            app.WaitFor("Оцените товар из чека");
            Assert.DoesNotContain("Получение карты", app.Screen);
        }

        [Fact]
        public void ANewMemberWhoLeftAtTheCardStepGetsAVirtualCardAfterARestartAndHomeLoads()
        {
            const string cardAsked = "GET /api/discountCard/get -> 200";
            string home;
            using (var first = AppSession.SignedInMember("+998935550033", "Заполните анкету"))
            {
                Register(first);
                home = first.Home;
            }
            using var app = new AppSession(home);
            app.WaitFor("Получение карты");
            // The server is shared by the whole run, so requests are counted before the card is
            // asked for, and only a count above this one proves a new request.
            var asked = AppSession.ServerPrinted(cardAsked);
            app.Tap("Получить виртуальную карту");
            app.Tap("ОК");
            app.WaitFor("Выпустить виртуальную карту");
            app.Tap("ОК");

            app.WaitFor("Оцените товар из чека");
            Assert.DoesNotContain("Получение карты", app.Screen);
            // Checks once a second for up to 20 seconds, since the card request can reach the
            // server after Home already shows.
            for (var i = 0; i < 20 && AppSession.ServerPrinted(cardAsked) == asked; i++)
                Thread.Sleep(1000);
            Assert.True(AppSession.ServerPrinted(cardAsked) > asked);
        }

        [Fact]
        public void AnEditedProfileIsSavedAndShownAfterARestart()
        {
            string home;
            using (var app = SignIn(new AppSession()))
            {
                app.WaitFor("Главная");
                app.Tap("Ещё");
                app.Tap("Профиль");
                app.WaitFor("aziz@example.uz");
                // The brand shows the last name and the patronymic.
                Assert.Contains("Каримов", app.Screen);
                Assert.Contains("Рустамович", app.Screen);
                app.Type("Имя", "Азизбек");
                app.Run($"tap {app.Number("Профиль", 1)}");
                app.WaitFor("Главная");
                home = app.Home;
            }
            using var again = new AppSession(home);
            again.Tap("Ещё");
            again.Tap("Профиль");

            again.WaitFor("Азизбек");
        }

        [Fact]
        public void ThePasswordChangesAfterTheSmsCode()
        {
            using var app = SignIn(new AppSession());
            app.WaitFor("Главная");
            app.Tap("Ещё");
            app.Tap("Профиль");
            app.Tap("Сменить пароль");
            // The resend timer of the sign-in code still runs, so the code is sent once asked for again.
            app.WaitFor("Отправить СМС ещё раз", 70);
            app.Tap("Отправить СМС ещё раз");
            app.WaitFor("Введите код из СМС");
            // EnterCode reads the newest CODE line for the phone, so waiting here lets the resent
            // code be printed instead of the older sign-in code being read.
            Thread.Sleep(2000);
            app.EnterCode(Phone);
            app.WaitGone("Введите код из СМС");
            app.Type("Новый пароль", "secret12");
            app.Type("Ещё раз", "secret12");
            app.Tap("Подтвердить");

            app.WaitFor("Пароль изменён");
        }

        [Fact]
        public void InfoShowsTheDocumentsAndTheAppVersion()
        {
            using var app = new AppSession();
            app.Tap("Ещё");
            app.Tap("Информация");

            app.WaitFor("Версия приложения");
            Assert.Contains("Условия использования", app.Screen);
        }

        [Fact]
        public void BackTwiceLeavesTheApp()
        {
            using var app = new AppSession();
            // The first back only shows a prompt; the second ends the device process, and Dispose
            // then ignores the failed quit.
            Assert.Contains("ещё раз", app.Run("back"));

            Assert.Contains("[process killed]", app.Run("back"));
        }
    }
}
