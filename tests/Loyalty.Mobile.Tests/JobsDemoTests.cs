using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

namespace Loyalty.Mobile.Tests
{
    /// <summary>Demo mode: the brand's demo phone and the demo code, no server answering.</summary>
    public class JobsDemoTests
    {
        [Fact]
        public void DemoPhoneSignsInToDemoData()
        {
            using var app = new AppSession();
            app.Tap("Моя карта");
            app.Tap("Я согласен");
            app.Type("Введите номер мобильного телефона", "000000000");
            app.Tap("Получить код");
            app.WaitFor("Введите код из СМС");
            // The code's nine digits on the on-screen keys (each key a [tap] holding its digit).
            foreach (var digit in "046729138")
                app.Run("tap " + Regex.Match(app.Screen, $@"(\d+)\s+\[tap\]\r?\n\s*\d+\s+{digit}\r?\n").Groups[1].Value);
            // Home: the sign-in view has gone.
            for (var i = 0; i < 20 && app.Screen.Contains("Получить код"); i++, Thread.Sleep(1000))
                app.Run("screen");
            Assert.DoesNotContain("Получить код", app.Screen);
            app.WaitFor("Бонусные баллы");
            app.Tap("Ещё");
            app.Tap("Карты");
            // The card only the demo service has: the card sync was resolved before the switch.
            app.WaitFor("1003000000062");
        }
    }
}
