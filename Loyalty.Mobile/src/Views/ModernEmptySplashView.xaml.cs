/*
 * A Xamarin.Forms view that starts hidden and fully transparent, and applies the "DefaultTemplate"
 * control template from its own resources once a non-null customer provider is assigned.
 * Assignment goes through the bindable CustomerProvider property, whose change handler swaps the
 * template. Dispose removes the bindings on both properties before base disposal.
 */
using Loyalty.Mobile.Providers;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Loyalty.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ModernEmptySplashView : DisposableView
    {
        public static readonly BindableProperty CustomerProviderProperty = BindableProperty.Create("CustomerProvider", typeof(ICustomerProvider), typeof(ModernEmptySplashView), null, BindingMode.OneWay, null, new BindableProperty.BindingPropertyChangedDelegate(CustomerProviderPropertyChangedHandler));
        public static readonly BindableProperty IsBackgroundVisibleProperty = BindableProperty.Create("IsBackgroundVisible", typeof(Boolean), typeof(ModernEmptySplashView), true, BindingMode.OneWay);

        private static void CustomerProviderPropertyChangedHandler(BindableObject bindable, object oldValue, object newValue)
        {
            var that = bindable as ModernEmptySplashView;
            // Null or wrongly typed values are ignored, so setting the provider back to null
            // leaves the current template in place.
            if (that == null || newValue == null || newValue is Mobile.Providers.ICustomerProvider == false)
            {
                return;
            }

            // The resource lookup throws if "DefaultTemplate" is missing from Resources.
            that.ControlTemplate = (ControlTemplate)that.Resources["DefaultTemplate"];
        }

        public Mobile.Providers.ICustomerProvider CustomerProvider
        {
            get => (Mobile.Providers.ICustomerProvider)GetValue(CustomerProviderProperty);
            set => SetValue(CustomerProviderProperty, value);
        }

        public bool IsBackgroundVisible
        {
            get => (bool)GetValue(IsBackgroundVisibleProperty);
            set => SetValue(IsBackgroundVisibleProperty, value);
        }

        public ModernEmptySplashView()
        {
            // Set before InitializeComponent, so any values the XAML assigns to these properties
            // override them.
            IsVisible = false;
            Opacity = 0.0;

            InitializeComponent();
        }

        public override void Dispose()
        {
            RemoveBinding(CustomerProviderProperty);
            RemoveBinding(IsBackgroundVisibleProperty);
            base.Dispose();
        }
    }
}
