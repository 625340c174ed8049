/*
 * Builds, in code, the visual tree for an unavailable store entry: a padded vertical stack that
 * shows the address, then a horizontal row of the store's mode as name and value. Every binding is
 * one-time, so values are read once from the binding context and later property changes do not
 * refresh the labels.
 */
using Xamarin.CommunityToolkit.Converters;
using Xamarin.Forms;

namespace Loyalty.Mobile.Views
{
    public partial class LocationView : DisposableView
    {
        private sealed partial class NameUnavailableStoreTemplateFactory
        {
            internal object LoadDataTemplate()
            {
                var result = new StackLayout { Padding = new Thickness(15.0, 20.0) };
                // Takes the templated parent's BindingContext so that the Address and Mode paths
                // below resolve against the displayed item.
                result.SetBinding(BindableObject.BindingContextProperty, new TemplateBinding("BindingContext"));

                var addressLabel = new Label();
                addressLabel.SetBinding(Label.TextProperty, new Binding("Address", BindingMode.OneTime));
                addressLabel.SetDynamicResource(VisualElement.StyleProperty, "18SpecificColorRegularLabelStyle");
                result.Children.Add(addressLabel);

                // Zero spacing makes name, separator and value read as one continuous line of
                // text.
                var modeLayout = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    Spacing = 0.0
                };
                // The whole row is hidden when the converter reports Mode as null or empty, so the
                // separator never shows on its own.
                modeLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding("Mode", BindingMode.OneTime, new IsNotNullOrEmptyConverter()));

                var modeNameLabel = new Label();
                modeNameLabel.SetBinding(Label.TextProperty, new Binding("Mode.Name", BindingMode.OneTime));
                modeNameLabel.SetDynamicResource(VisualElement.StyleProperty, "16CaptionColorRegularLabelStyle");
                modeLayout.Children.Add(modeNameLabel);

                // The separator is literal text rather than a binding, so it appears whenever the
                // row is visible.
                var separatorLabel = new Label { Text = ": " };
                separatorLabel.SetDynamicResource(VisualElement.StyleProperty, "16CaptionColorRegularLabelStyle");
                modeLayout.Children.Add(separatorLabel);

                var modeValueLabel = new Label();
                modeValueLabel.SetBinding(Label.TextProperty, new Binding("Mode.Value", BindingMode.OneTime));
                modeValueLabel.SetDynamicResource(VisualElement.StyleProperty, "16CaptionColorRegularLabelStyle");
                modeLayout.Children.Add(modeValueLabel);

                result.Children.Add(modeLayout);
                return result;
            }
        }
    }
}
