/*
 * Builds in code the visual tree for a single store entry: a vertical stack holding the store
 * name, an address line, and a mode line. The outer stack takes its binding context from the
 * templated parent, so every child binding resolves against a StoreViewModel. Text bindings use
 * OneTime mode, so values are read when the context is applied and later property changes are not
 * followed.
 */
using Xamarin.CommunityToolkit.Converters;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.PlatformConfiguration;
using Loyalty.Mobile.ViewModels.Stores;

namespace Loyalty.Mobile.Views
{
    public partial class LocationView : DisposableView
    {
        private View LoadDataTemplate()
        {
            StackLayout contentStackLayout = new StackLayout
            {
                Padding = new Thickness(15, 20),
                AutomationId = "StoreItemCollectionTemplateStacklayout3"
            };

            // The TemplateBinding gives the stack the templated parent's BindingContext. Without
            // it, the name, address and mode paths below would have no StoreViewModel to resolve
            // against.
            contentStackLayout.SetBinding(BindableObject.BindingContextProperty, new TemplateBinding("BindingContext"));

            #region Name

            Label nameLabel = new Label
            {
                AutomationId = "StoreItemCollectionTemplateLabel1"
            };

            nameLabel.SetBinding(Label.TextProperty, new Binding
            (
                path: nameof(StoreViewModel.Name), 
                mode: BindingMode.OneTime
            ));

            // A dynamic resource looks the style up by key and picks up any later replacement of
            // that resource.
            nameLabel.SetDynamicResource(VisualElement.StyleProperty, "18SpecificColorRegularLabelStyle");

            contentStackLayout.Children.Add(nameLabel);

            #endregion

            #region Address

            Label addressLabel = new Label
            {
                AutomationId = "StoreItemCollectionTemplateLabel2"
            };

            addressLabel.SetDynamicResource(VisualElement.StyleProperty, "16CaptionColorRegularLabelStyle");

            Span addressTitleSpan = new Span();

            // The cast exposes the extension's typed ProvideValue, which yields a BindingBase, so
            // the translated "Address" title is bound with SetBinding rather than assigned as
            // fixed text.
            addressTitleSpan.SetBinding(Span.TextProperty, ((IMarkupExtension<BindingBase>)new TranslateExtension { Text = "Address" }).ProvideValue(null));

            // The colour is read once from the application resources when the template is built,
            // so unlike the dynamic styles it does not follow later resource changes; the indexer
            // throws if the key is missing.
            Span addressValueSpan = new Span
            {
                TextColor = (Color)Application.Current.Resources["SpecificColor"]
            };

            addressValueSpan.SetBinding(Span.TextProperty, new Binding
            (
                path: nameof(StoreViewModel.Address),
                mode: BindingMode.OneTime
            ));

            addressLabel.FormattedText = new FormattedString
            {
                Spans =
                {
                    addressTitleSpan,
                    new Span { Text = ": " },
                    addressValueSpan
                }
            };

            contentStackLayout.Children.Add(addressLabel);

            #endregion

            #region Mode

            StackLayout modeStackLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 0
            };

            // The row is visible only when Mode passes IsNotNullOrEmptyConverter, so a null Mode
            // hides it.
            modeStackLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding
            (
                path: nameof(StoreViewModel.Mode),
                mode: BindingMode.OneTime,
                converter: new IsNotNullOrEmptyConverter()
            ));

            Label modeLabel = new Label();

            modeLabel.SetDynamicResource(VisualElement.StyleProperty, "16CaptionColorRegularLabelStyle");

            Span modeNameSpan = new Span();

            // The dotted paths reach into Mode, producing a line such as "Name: Value".
            modeNameSpan.SetBinding(Span.TextProperty, new Binding
            (
                path: $"{nameof(StoreViewModel.Mode)}.{nameof(StorePresetPropertyViewModel.Name)}",
                mode: BindingMode.OneTime
            ));

            Span modeValueSpan = new Span
            {
                TextColor = (Color)Application.Current.Resources["SpecificColor"]
            };

            modeValueSpan.SetBinding(Span.TextProperty, new Binding
            (
                path: $"{nameof(StoreViewModel.Mode)}.{nameof(StorePresetPropertyViewModel.Value)}",
                mode: BindingMode.OneTime
            ));

            modeLabel.FormattedText = new FormattedString
            {
                Spans =
                {
                    modeNameSpan,
                    new Span { Text = ": " },
                    modeValueSpan
                }
            };

            modeStackLayout.Children.Add(modeLabel);

            contentStackLayout.Children.Add(modeStackLayout);

            #endregion

            return contentStackLayout;
        }
    }
}
