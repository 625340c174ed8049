using System.Reflection;
using Xunit;

namespace Loyalty.Mobile.Tests
{
    public class AndroidHostTests
    {
        /// <summary>
        /// The device creates MainApplication, starts SplashActivity, which starts MainActivity;
        /// its OnCreate loads the App, whose first screen shows.
        /// </summary>
        [Fact]
        public void StartsTheAppThroughMainApplicationAndMainActivity()
        {
            var device = new Android.Device.Device(Assembly.Load("Loyalty.Mobile.JALLEVIO.Droid"));

            string screen = device.Start();

            Assert.DoesNotContain("(no page)", screen);
            Assert.NotEmpty(screen);
        }
    }
}
