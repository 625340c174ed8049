using System;
using Loyalty.Mobile.Resources;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Loyalty.Mobile.Helpers
{
    /// <summary>
    /// {i18n:Translate Key}: the AppResources text of the key in AppResources.Culture.
    /// </summary>
    [ContentProperty(nameof(Text))]
    public class TranslateExtension : IMarkupExtension<string>
    {
        public string Text { get; set; }

        public string ProvideValue(IServiceProvider serviceProvider) => AppResources.ResourceManager.GetString(Text, AppResources.Culture);

        object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider) => ProvideValue(serviceProvider);
    }
}
