using System.Globalization;
using Loyalty.Mobile.Resources;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.CommunityToolkit.Helpers;
using Xamarin.Forms;
using Xunit;

namespace Loyalty.Mobile.Tests
{
    public class ResourcesTests
    {
        [Fact]
        public void TranslateBindingReadsTheRussianTextOfAKey()
        {
            // As App does: the manager reads AppResources, the culture is the brand's ru-RU.
            LocalizationResourceManager.Current.Init(AppResources.ResourceManager);
            AppResources.Culture = new CultureInfo("ru-RU");
            LocalizationResourceManager.Current.CurrentCulture = AppResources.Culture;

            var label = new Label();
            label.SetBinding(Label.TextProperty, new TranslateExtension { Text = "Stores" }.ProvideValue(null));

            Assert.Equal("Магазины", label.Text);
        }
    }
}
