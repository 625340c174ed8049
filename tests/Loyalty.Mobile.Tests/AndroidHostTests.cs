using Xunit;

namespace Loyalty.Mobile.Tests
{
    public class AndroidHostTests
    {
        /// <summary>
        /// The device creates MainApplication, starts SplashActivity, which starts MainActivity;
        /// its OnCreate loads the App, whose first screen shows with the bottom tabs.
        /// </summary>
        [Fact]
        public void StartsTheAppThroughMainApplicationAndMainActivity()
        {
            using var app = new AppSession();

            Assert.Contains("Главная", app.Screen);
            Assert.Contains("Ещё", app.Tap("Магазины"));
        }
    }
}
