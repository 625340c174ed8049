/*
 * Builds the reason picker for low product evaluations in code: a draggable flyout whose data
 * comes from the page's ProductEvaluationViewModel and whose visibility is tied two-way to this
 * view's IsReasonPickerVisible. It holds a title, a picker of reasons and a button that passes the
 * picker's current item to ApproveReasonCommand.
 */
using Loyalty.Mobile.ViewModels.Buys;
using Loyalty.Mobile.Views.Converters;
using Loyalty.Mobile.Views.Enums;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Loyalty.Mobile.Views
{
    public partial class BuyView : DisposableView
    {
        /// <summary>
        /// Returns the flyout as object, and the caller must place it in the page; RowSpan 2
        /// assumes a Grid parent.
        /// </summary>
        private object CreateReasonPicker()
        {
            var reasonPicker = new DraggableView { AutomationId = "ReasonPicker" };
            reasonPicker.SetValue(DraggableView.IsDragEnabledProperty, true);
            reasonPicker.SetValue(FlyoutView.SnapTypeProperty, SnapType.Down);
            reasonPicker.SetValue(Grid.RowSpanProperty, 2);
            // OneTime sets the flyout's context once, so a later replacement of
            // ProductEvaluationViewModel does not reach the picker; the child bindings below
            // without a source resolve against this context.
            reasonPicker.SetBinding(BindingContextProperty, new Binding("ProductEvaluationViewModel", BindingMode.OneTime));
            // With source set to the page, showing or dismissing the flyout updates
            // IsReasonPickerVisible, and setting that property shows or hides it.
            reasonPicker.SetBinding(FlyoutView.ShouldBeVisibleProperty, new Binding("IsReasonPickerVisible", BindingMode.TwoWay, source: this));

            var closeSignStackLayout = new StackLayout { StyleId = "CloseSignStackLayout" };

            var titleLabel = new Label
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Center
            };
            titleLabel.SetDynamicResource(StyleProperty, "20SpecificColorRegularLabelStyle");
            titleLabel.SetBinding(Label.TextProperty, new Binding("ReasonPickerTitle", BindingMode.OneTime));
            closeSignStackLayout.Children.Add(titleLabel);

            var modernPicker = new ModernPicker { StyleId = "ModernPicker" };
            modernPicker.SetValue(MarginProperty, new Thickness(0, 15, 0, 0));
            // Each reason is shown by its Description property.
            modernPicker.SetValue(ModernPicker.PathProperty, "Description");
            modernPicker.SetBinding(ModernPicker.ItemsSourceProperty, new Binding("LowEvaluationReasons", BindingMode.OneWay));
            // OneWay only pushes the model's choice into the picker; a user's pick travels on as
            // the command parameter below.
            modernPicker.SetBinding(ModernPicker.SelectedItemProperty, new Binding("SelectedLowEvaluationReason", BindingMode.OneWay));
            modernPicker.SetDynamicResource(ModernPicker.MainColorProperty, "BackgroundColor");
            closeSignStackLayout.Children.Add(modernPicker);

            var actionButton = new ActionButton { StyleId = "ActionButton" };
            actionButton.SetValue(MarginProperty, new Thickness(0, 15, 0, 0));
            actionButton.SetValue(ActionButton.IsActiveProperty, true);
            actionButton.SetBinding(ActionButton.CaptionProperty, new Binding("ChooseReasonButtonCaption", BindingMode.OneTime));
            actionButton.SetBinding(ActionButton.CommandProperty, new Binding("ApproveReasonCommand", BindingMode.OneTime));
            // Binding to the picker itself hands ApproveReasonCommand the item on screen when the
            // button is tapped.
            actionButton.SetBinding(ActionButton.CommandParameterProperty, new Binding("CurrentlySelectedItem", BindingMode.OneWay, source: modernPicker));
            closeSignStackLayout.Children.Add(actionButton);

            reasonPicker.SetValue(ContentView.ContentProperty, closeSignStackLayout);
            return reasonPicker;
        }
    }
}
