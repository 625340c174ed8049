/*
 * Builds, in code, a draggable panel for picking one item from a list and applying it with a
 * button. LoadDataTemplate stacks a title label, a ModernPicker and an ActionButton, and registers
 * them by name in a name scope on the DraggableView. It then points the panel's context at
 * ChooseEnumViewModel and ties its visibility to this view's IsEnumPickerVisible.
 */
using Loyalty.Mobile.Views.Enums;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Loyalty.Mobile.Views
{
    public partial class ProfileView : DisposableView
    {
        DraggableView LoadDataTemplate()
        {
            var titleLabel = new Label
            {
                VerticalOptions   = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Center
            };
            titleLabel.SetDynamicResource(VisualElement.StyleProperty, "20SpecificColorRegularLabelStyle");
            titleLabel.SetBinding(Label.TextProperty, new Binding("Title", BindingMode.OneWay));

            var modernPicker = new ModernPicker
            {
                StyleId = "ModernPicker",
                Margin  = new Thickness(0, 15, 0, 0)
            };
            modernPicker.SetValue(ModernPicker.PathProperty, "Name");
            modernPicker.SetBinding(ModernPicker.ItemsSourceProperty, new Binding("Items", BindingMode.OneWay));
            // OneWay, so a choice in the picker is not written back to SelectedItem. The choice
            // reaches the view model only as the command parameter below.
            modernPicker.SetBinding(ModernPicker.SelectedItemProperty, new Binding("SelectedItem", BindingMode.OneWay));
            modernPicker.SetDynamicResource(ModernPicker.MainColorProperty, "BackgroundColor");

            var actionButton = new ActionButton
            {
                StyleId = "ActionButton",
                Margin  = new Thickness(0, 15, 0, 0)
            };
            actionButton.SetValue(ActionButton.IsActiveProperty, true);
            actionButton.SetBinding(ActionButton.CaptionProperty, new Binding("ApplyButtonCaption", BindingMode.OneTime));
            actionButton.SetBinding(ActionButton.CommandProperty, new Binding("SelectCommand", BindingMode.OneTime));
            // The source is the picker, not the binding context, so the parameter follows the
            // picker's live selection. Caption and command are OneTime and are read once.
            actionButton.SetBinding(ActionButton.CommandParameterProperty, new Binding("CurrentlySelectedItem", BindingMode.OneWay, source: modernPicker));

            var storeFilterStackLayout = new StackLayout
            {
                StyleId      = "StoreFilterStackLayout",
                AutomationId = "StoreFilterStackLayout1",
                Children =
                {
                    titleLabel,
                    modernPicker,
                    actionButton
                }
            };

            var draggableView = new DraggableView();

            // The names are registered on the draggable view, so lookups by name within this panel
            // resolve to these three elements.
            var nameScope = new NameScope();
            NameScope.SetNameScope(draggableView, nameScope);
            ((INameScope)nameScope).RegisterName("StoreFilterStackLayout", storeFilterStackLayout);
            ((INameScope)nameScope).RegisterName("ModernPicker", modernPicker);
            ((INameScope)nameScope).RegisterName("ActionButton", actionButton);

            draggableView.SetValue(DraggableView.IsDragEnabledProperty, true);
            draggableView.SetValue(FlyoutView.SnapTypeProperty, SnapType.Down);
            // There is no source here, so this binding resolves against the inherited context. The
            // Title, Items, SelectedItem and command bindings above all depend on it.
            draggableView.SetBinding(BindableObject.BindingContextProperty, new Binding("ChooseEnumViewModel"));
            // TwoWay with this view as source, so showing or hiding the panel from either side
            // keeps IsEnumPickerVisible in step.
            draggableView.SetBinding(FlyoutView.ShouldBeVisibleProperty, new Binding("IsEnumPickerVisible", BindingMode.TwoWay, source: this));
            draggableView.SetValue(ContentView.ContentProperty, storeFilterStackLayout);

            return draggableView;
        }
    }
}
