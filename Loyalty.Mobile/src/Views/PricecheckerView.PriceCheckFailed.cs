/*
 * Builds, in code, the panel shown after a failed price check: a store caption and address, a
 * centred failure header and description, and a repeat-scan button, stacked inside a draggable
 * flyout. Label and button text come from bindings on the binding context the panel inherits. The
 * panel's visibility is instead bound to a property of the enclosing PricecheckerView.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Loyalty.Mobile.Views.Enums;

namespace Loyalty.Mobile.Views
{
    public partial class PricecheckerView : DisposableView
    {
        private View CreatePriceCheckFailedView()
        {
            var storeCaptionLabel = new Label();
            // The style is looked up by resource key and re-applied if that resource is later
            // replaced.
            storeCaptionLabel.SetDynamicResource(VisualElement.StyleProperty, "16CaptionColorRegularLabelStyle");
            // OneTime reads the caption once, when the binding context is applied, so later
            // changes to StoreCaption do not refresh this label.
            storeCaptionLabel.SetBinding(Label.TextProperty, new Binding("StoreCaption", BindingMode.OneTime));

            var storeAddressLabel = new Label();
            storeAddressLabel.SetDynamicResource(VisualElement.StyleProperty, "18SpecificColorRegularLabelStyle");
            // OneWay on the nested path keeps the address current as StoreInfoViewModel or its
            // Address changes.
            storeAddressLabel.SetBinding(Label.TextProperty, new Binding("StoreInfoViewModel.Address", BindingMode.OneWay));

            var storeLayout = new StackLayout
            {
                Spacing = 0d,
                Children = { storeCaptionLabel, storeAddressLabel }
            };

            var failedHeaderLabel = new Label
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                HorizontalTextAlignment = TextAlignment.Center
            };
            failedHeaderLabel.SetDynamicResource(VisualElement.StyleProperty, "18SpecificColorRegularLabelStyle");
            failedHeaderLabel.SetBinding(Label.TextProperty, new Binding("PricecheckerFailedHeader", BindingMode.OneTime));

            var failedDescriptionLabel = new Label
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                HorizontalTextAlignment = TextAlignment.Center
            };
            failedDescriptionLabel.SetDynamicResource(VisualElement.StyleProperty, "18CaptionColorRegularLabelStyle");
            failedDescriptionLabel.SetBinding(Label.TextProperty, new Binding("PricecheckerFailedDescription", BindingMode.OneTime));

            var repeatScanButton = new ActionButton
            {
                AutomationId = "ActionButton"
            };
            repeatScanButton.SetValue(ActionButton.IsActiveProperty, true);
            // Tapping the button runs the same ScanBarButton_Tapped handler, which starts a new
            // scan.
            repeatScanButton.Tapped += ScanBarButton_Tapped;
            repeatScanButton.SetBinding(ActionButton.CaptionProperty, new Binding("RepeatScanCommandButtonCaption", BindingMode.OneTime));

            var contentLayout = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Spacing = 15d,
                Padding = new Thickness(10d, 0d),
                Children = { storeLayout, failedHeaderLabel, failedDescriptionLabel, repeatScanButton }
            };

            var failedResultView = new DraggableView();
            failedResultView.SetValue(DraggableView.IsDragEnabledProperty, true);
            failedResultView.SetValue(FlyoutView.SnapTypeProperty, SnapType.Down);
            // FindAncestor walks up the visual tree to the PricecheckerView rather than using the
            // binding context. TwoWay writes changes made by the flyout back to
            // IsPriceCheckFailedResultVisible.
            failedResultView.SetBinding(
                FlyoutView.ShouldBeVisibleProperty,
                new Binding(
                    "IsPriceCheckFailedResultVisible",
                    BindingMode.TwoWay,
                    source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestor, typeof(PricecheckerView))));
            failedResultView.SetValue(ContentView.ContentProperty, contentLayout);

            return failedResultView;
        }
    }
}
