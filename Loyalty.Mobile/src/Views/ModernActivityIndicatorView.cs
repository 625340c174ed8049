/*
 * A full-cover busy overlay: a running ActivityIndicator inside a background Grid that becomes the
 * view's Content. Each bindable property's change callback pushes its value straight into one of
 * the two private children: the customer provider sets the indicator color, IsBackgroundVisible
 * switches the grid between the "BackgroundColor" resource and transparent, and
 * IndicatorVerticalOptions places the indicator vertically. The view is created with IsVisible
 * false and Opacity 0, so something outside must set both to show it.
 */
using Loyalty.Mobile.Providers;
using Xamarin.Forms;

namespace Loyalty.Mobile.Views
{
    /// <summary>
    /// A busy overlay: a running indicator in the customer's color over the page background (or
    /// over nothing when IsBackgroundVisible is false). It starts hidden; the page's triggers show it.
    /// </summary>
    public class ModernActivityIndicatorView : DisposableView
    {
        /// <summary>
        /// The color is read once, when a non-null provider is set. A later change inside the
        /// provider is not picked up, and setting null keeps the last color.
        /// </summary>
        public static readonly BindableProperty CustomerProviderProperty = BindableProperty.Create(
            nameof(CustomerProvider), typeof(ICustomerProvider), typeof(ModernActivityIndicatorView), null,
            propertyChanged: (bindable, oldValue, newValue) =>
            {
                if (newValue is ICustomerProvider provider)
                    ((ModernActivityIndicatorView)bindable)._indicator.Color = provider.ActivityIndicatorColor;
            });
        /// <summary>
        /// The callback does not run for the default value true, so the constructor calls
        /// ApplyBackground itself.
        /// </summary>
        public static readonly BindableProperty IsBackgroundVisibleProperty = BindableProperty.Create(
            nameof(IsBackgroundVisible), typeof(bool), typeof(ModernActivityIndicatorView), true,
            propertyChanged: (bindable, oldValue, newValue) => ((ModernActivityIndicatorView)bindable).ApplyBackground());
        /// <summary>
        /// Only vertical placement is exposed; horizontally the indicator always stays centred.
        /// </summary>
        public static readonly BindableProperty IndicatorVerticalOptionsProperty = BindableProperty.Create(
            "IndicatorVerticalOptions", typeof(LayoutOptions), typeof(ModernActivityIndicatorView), LayoutOptions.Center,
            propertyChanged: (bindable, oldValue, newValue) => ((ModernActivityIndicatorView)bindable)._indicator.VerticalOptions = (LayoutOptions)newValue);
        /// <summary>
        /// The indicator has no title of its own; pages set this to say whether one would show.
        /// </summary>
        public static readonly BindableProperty IsIndicatorTitleVisibleProperty = BindableProperty.Create(
            "IsIndicatorTitleVisible", typeof(bool), typeof(ModernActivityIndicatorView), false);

        /// <summary>
        /// IsRunning is set here and never cleared, so the spinner animates whenever the overlay is
        /// shown.
        /// </summary>
        private readonly ActivityIndicator _indicator = new ActivityIndicator
        {
            IsRunning = true,
            HorizontalOptions = LayoutOptions.Center,
            VerticalOptions = LayoutOptions.Center
        };
        private readonly Grid _background = new Grid();

        public ICustomerProvider CustomerProvider
        {
            get => (ICustomerProvider)GetValue(CustomerProviderProperty);
            set => SetValue(CustomerProviderProperty, value);
        }

        public bool IsBackgroundVisible
        {
            get => (bool)GetValue(IsBackgroundVisibleProperty);
            set => SetValue(IsBackgroundVisibleProperty, value);
        }

        public ModernActivityIndicatorView()
        {
            // Both are needed to show it: a trigger that only sets IsVisible would still leave the
            // overlay fully transparent.
            IsVisible = false;
            Opacity = 0.0;
            _background.Children.Add(_indicator);
            Content = _background;
            // Without this call a view left at the default true would have no background until the
            // property changed.
            ApplyBackground();
        }

        private void ApplyBackground()
        {
            // A dynamic resource keeps the grid following "BackgroundColor" when the resource is
            // replaced at run time.
            if (IsBackgroundVisible)
                _background.SetDynamicResource(BackgroundColorProperty, "BackgroundColor");
            else
                _background.BackgroundColor = Color.Transparent;
        }

        public override void Dispose()
        {
            // Removing these bindings lets go of the bound sources before the base disposal runs.
            RemoveBinding(CustomerProviderProperty);
            RemoveBinding(IsBackgroundVisibleProperty);
            base.Dispose();
        }
    }
}
