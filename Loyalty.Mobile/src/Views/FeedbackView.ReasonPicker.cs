/*
 * Builds, in code, a draggable flyout where the user picks a feedback reason: a centred caption, a
 * picker over the Reasons list and a confirm button, stacked vertically. The flyout's visibility
 * is tied two-way to this view's IsReasonPickerVisible. The picker's current item reaches
 * ReasonPickerActionButton_Tapped only as the button's command parameter.
 */
using Loyalty.Mobile.Views.Actions;
using Loyalty.Mobile.Views.Enums;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms.PancakeView;
using Loyalty.Mobile.Views.Effects;
using Loyalty.Mobile.Views.Converters;

namespace Loyalty.Mobile.Views
{
    public partial class FeedbackView : DisposableView
    {
        private object LoadReasonPickerTemplate()
        {
            var draggableView = new DraggableView();
            draggableView.SetValue(DraggableView.IsDragEnabledProperty, true);
            draggableView.SetValue(FlyoutView.SnapTypeProperty, SnapType.Down);
            // The binding uses this view as its source rather than the binding context, and being
            // TwoWay, visibility changes made by the flyout are written back to
            // IsReasonPickerVisible.
            draggableView.SetBinding(FlyoutView.ShouldBeVisibleProperty,
                new Binding("IsReasonPickerVisible", BindingMode.TwoWay, source: this));

            var stackLayout = new StackLayout();

            var captionLabel = new Label
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Center
            };
            captionLabel.SetDynamicResource(VisualElement.StyleProperty, "20SpecificColorRegularLabelStyle");
            // TranslateExtension is called directly with no service provider, and the binding it
            // yields keeps the caption tied to the translated text.
            captionLabel.SetBinding(Label.TextProperty,
                ((IMarkupExtension<BindingBase>)new TranslateExtension { Text = "SelectReasonViewCaption" }).ProvideValue(null));
            stackLayout.Children.Add(captionLabel);

            var modernPicker = new ModernPicker();
            modernPicker.SetValue(Xamarin.Forms.View.MarginProperty, new Thickness(0, 15, 0, 0));
            modernPicker.SetValue(ModernPicker.PathProperty, "Caption");
            // With no explicit source, Reasons and SelectedReason resolve against the inherited
            // BindingContext, not against this view.
            modernPicker.SetBinding(ModernPicker.ItemsSourceProperty, new Binding("Reasons", BindingMode.OneWay));
            // OneWay only presets the selection from SelectedReason; the user's choice is never
            // written back through this binding.
            modernPicker.SetBinding(ModernPicker.SelectedItemProperty, new Binding("SelectedReason", BindingMode.OneWay));
            modernPicker.SetDynamicResource(ModernPicker.MainColorProperty, "BackgroundColor");
            stackLayout.Children.Add(modernPicker);

            var actionButton = new ActionButton();
            actionButton.SetValue(Element.AutomationIdProperty, "ActionButton");
            actionButton.SetValue(Xamarin.Forms.View.MarginProperty, new Thickness(0, 15, 0, 0));
            actionButton.SetValue(ActionButton.IsActiveProperty, true);
            actionButton.SetBinding(ActionButton.CaptionProperty,
                ((IMarkupExtension<BindingBase>)new TranslateExtension { Text = "Choose" }).ProvideValue(null));
            actionButton.Tapped += ReasonPickerActionButton_Tapped;
            // The picker's CurrentlySelectedItem becomes the button's parameter, which is how the
            // tap handler receives the chosen reason.
            actionButton.SetBinding(ActionButton.CommandParameterProperty,
                new Binding("CurrentlySelectedItem", BindingMode.OneWay, source: modernPicker));
            stackLayout.Children.Add(actionButton);

            draggableView.SetValue(ContentView.ContentProperty, stackLayout);
            return draggableView;
        }
    }
}
