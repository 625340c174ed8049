// Stand-in for the Xamarin.CommunityToolkit package (not served here): the localization part
// ({xct:Translate}, LocalizationResourceManager, XCT.Init) that the app calls.
using System;
using System.ComponentModel;
using System.Globalization;
using System.Resources;
using Xamarin.CommunityToolkit.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

[assembly: XmlnsDefinition("http://xamarin.com/schemas/2020/toolkit", "Xamarin.CommunityToolkit.Extensions")]
[assembly: XmlnsDefinition("http://xamarin.com/schemas/2020/toolkit", "Xamarin.CommunityToolkit.Converters")]

namespace Xamarin.CommunityToolkit.Helpers
{
    /// <summary>
    /// Looks texts up in one resx ResourceManager for CurrentCulture. It is the binding source of
    /// every {xct:Translate}: changing the culture refreshes them all.
    /// </summary>
    public class LocalizationResourceManager : INotifyPropertyChanged
    {
        public static LocalizationResourceManager Current { get; } = new LocalizationResourceManager();

        ResourceManager resourceManager;
        CultureInfo currentCulture = CultureInfo.CurrentUICulture;

        public event PropertyChangedEventHandler PropertyChanged;

        public void Init(ResourceManager resourceManager) => this.resourceManager = resourceManager;

        /// <summary>The text for the key, or null when the key or the manager is missing.</summary>
        public string this[string key] => resourceManager?.GetString(key, CurrentCulture);

        public CultureInfo CurrentCulture
        {
            get => currentCulture;
            set
            {
                currentCulture = value;
                // Null names every property, so each binding on the indexer reads again.
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(null));
            }
        }
    }

    public static class XCT
    {
        /// <summary>Nothing to set up here.</summary>
        public static void Init()
        {
        }
    }
}

namespace Xamarin.CommunityToolkit.Extensions
{
    /// <summary>
    /// {xct:Translate Key}: a one-way binding to LocalizationResourceManager.Current[Key].
    /// </summary>
    [ContentProperty(nameof(Text))]
    public class TranslateExtension : IMarkupExtension<BindingBase>
    {
        public string Text { get; set; }

        public BindingBase ProvideValue(IServiceProvider serviceProvider) => new Binding
        {
            Mode = BindingMode.OneWay,
            Path = $"[{Text}]",
            Source = LocalizationResourceManager.Current
        };

        object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider) => ProvideValue(serviceProvider);
    }
}

// Namespaces the app imports without using anything from them; each needs one public type to
// exist. The names are not toolkit type names, so they cannot clash with the app's.
namespace Xamarin.CommunityToolkit.ObjectModel
{
    public static class ObjectModelNamespacePlaceholder { }
}

namespace Xamarin.CommunityToolkit.UI.Views
{
    public static class UIViewsNamespacePlaceholder { }
}
