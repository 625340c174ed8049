using System.Text.RegularExpressions;
using Xunit;

namespace Loyalty.Mobile.Tests
{
    /// <summary>Demo mode: the brand's demo phone and the demo code, no server answering.</summary>
    public class JobsDemoTests
    {
        private static AppSession SignInToDemo()
        {
            var app = new AppSession();
            app.Tap("Моя карта");
            app.Tap("Я согласен");
            app.Type("Введите номер мобильного телефона", "000000000");
            app.Tap("Получить код");
            app.WaitFor("Введите код из СМС");
            // The code's nine digits on the on-screen keys (each key a [tap] holding its digit).
            foreach (var digit in "046729138")
                app.Run("tap " + Regex.Match(app.Screen, $@"(\d+)\s+\[tap\]\r?\n\s*\d+\s+{digit}\r?\n").Groups[1].Value);
            // Home: the sign-in view has gone.
            app.WaitGone("Получить код");
            app.WaitFor("Бонусные баллы");
            return app;
        }

        [Fact]
        public void DemoPhoneSignsInToDemoData()
        {
            using var app = SignInToDemo();
            app.Tap("Ещё");
            app.Tap("Карты");
            // The card only the demo service has: the card sync was resolved before the switch.
            app.WaitFor("1003000000062");
        }

        [Fact]
        public void TheDemoAccountIsDeletedFromTheProfileAndTheCardAsksToSignInAgain()
        {
            using var app = SignInToDemo();
            app.Tap("Ещё");
            app.Tap("Профиль");
            app.WaitFor("Удалить аккаунт");
            app.Tap("Удалить аккаунт");
            app.WaitGone("Удалить аккаунт");
            app.Tap("Моя карта");

            app.WaitFor("Получить код");
        }
    }
}
