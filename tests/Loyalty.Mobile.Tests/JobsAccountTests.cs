using Xunit;

namespace Loyalty.Mobile.Tests
{
    /// <summary>
    /// The account jobs through the app from its start: signing in, the profile, the legal documents, leaving and coming back.
    /// </summary>
    public class JobsAccountTests
    {
        private const string Phone = "+998901234567";

        private static AppSession SignIn(AppSession app, string code = null)
        {
            app.Tap("Моя карта");
            app.Tap("Я согласен");
            app.Type("Введите номер мобильного телефона", Phone.Substring(4));
            app.Tap("Получить код");
            if (code == null)
                app.EnterCode(Phone);
            else
                foreach (var digit in code)
                    app.Tap(digit.ToString());
            return app;
        }

        [Fact]
        public void TheSeededMemberSignsInWithTheCodeTheServerSentAndSeesTheirBalance()
        {
            using var app = SignIn(new AppSession());
            app.WaitFor("Главная");
            app.Tap("Ещё");
            app.Tap("Карты");

            app.WaitFor("4760");
        }

        [Fact]
        public void TheProfileShowsTheMembersSeededFields()
        {
            using var app = SignIn(new AppSession());
            app.WaitFor("Главная");
            app.Tap("Ещё");
            app.Tap("Профиль");

            app.WaitFor("aziz@example.uz");
        }

        [Fact]
        public void AWrongCodeIsRefusedWithTheAppsMessage()
        {
            using var app = SignIn(new AppSession(), "0000");

            app.WaitFor("Неверный код подтверждения");
        }

        [Fact]
        public void ARestartStaysSignedInAndShowsTheCardFirst()
        {
            string home;
            using (var app = SignIn(new AppSession()))
            {
                app.WaitFor("Главная");
                home = app.Home;
            }
            using var again = new AppSession(home);

            again.WaitFor("Покажите экран кассиру");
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
            Assert.Contains("ещё раз", app.Run("back"));

            Assert.Contains("[process killed]", app.Run("back"));
        }
    }
}
