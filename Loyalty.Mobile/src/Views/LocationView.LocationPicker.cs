/*
 * Builds the store picker for LocationView in code. It is a draggable view bound to the selected
 * store filter item, holding a title, a picker that lists the item's collection by name, and a
 * translated "Choose" button. Its visibility is two-way bound to IsPickerVisible on the element
 * named View, and its show and hide events go to handlers on root. The button runs the ancestor
 * LocationView's PickerSelectCommand with the picker's current selection, so a choice is committed
 * only when the button is pressed.
 */
using Loyalty.Mobile.Views.Enums;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Loyalty.Mobile.Views
{
    public partial class LocationView : DisposableView
    {
        /// <summary>
        /// Builds the draggable location picker with its title, store picker and choose button.
        /// </summary>
        private sealed partial class LocationPickerTemplate
        {
            /// <summary>
            /// Each call creates new controls and returns the wired DraggableView as an object, so
            /// each use of the template gets its own picker.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var locationPicker = new DraggableView { StyleId = "LocationPicker" };
                var closeSignStackLayout = new StackLayout { StyleId = "CloseSignStackLayout" };
                var titleLabel = new Label();
                var modernPicker = new ModernPicker { StyleId = "ModernPicker" };
                var actionButton = new ActionButton { StyleId = "ActionButton" };

                locationPicker.SetValue(DraggableView.IsDragEnabledProperty, true);
                locationPicker.SetValue(FlyoutView.SnapTypeProperty, SnapType.Down);
                // The Title, ItemCollection and SelectedItem paths below are relative, so they
                // resolve against SelectedStoreFilterItem.
                locationPicker.SetBinding(BindableObject.BindingContextProperty, "SelectedStoreFilterItem");
                // TwoWay lets the flyout write back to IsPickerVisible when it is dragged closed,
                // keeping the two in step.
                locationPicker.SetBinding(FlyoutView.ShouldBeVisibleProperty,
                    new Binding("IsPickerVisible", BindingMode.TwoWay, source: root.FindByName("View")));
                locationPicker.OnShow += root.DraggableLocationPicker_OnShow;
                locationPicker.OnHide += root.DraggableLocationPicker_OnHide;

                titleLabel.SetDynamicResource(VisualElement.StyleProperty, "20SpecificColorRegularLabelStyle");
                titleLabel.SetBinding(Label.TextProperty, "Title", BindingMode.OneTime);
                titleLabel.VerticalOptions = LayoutOptions.Center;
                titleLabel.HorizontalOptions = LayoutOptions.Center;
                titleLabel.HorizontalTextAlignment = TextAlignment.Center;
                closeSignStackLayout.Children.Add(titleLabel);

                modernPicker.Margin = new Thickness(0, 15, 0, 0);
                modernPicker.SetValue(ModernPicker.PathProperty, "Name");
                modernPicker.SetBinding(ModernPicker.ItemsSourceProperty, "ItemCollection", BindingMode.OneWay);
                // Because this is OneWay, a pick in the control never updates SelectedItem; the
                // choice travels through CurrentlySelectedItem instead.
                modernPicker.SetBinding(ModernPicker.SelectedItemProperty, "SelectedItem", BindingMode.OneWay);
                modernPicker.SetDynamicResource(ModernPicker.MainColorProperty, "BackgroundColor");
                closeSignStackLayout.Children.Add(modernPicker);

                actionButton.Margin = new Thickness(0, 15, 0, 0);
                actionButton.SetValue(ActionButton.IsActiveProperty, true);
                // The translate extension is turned into a binding directly, with no XAML service
                // provider, so null is passed.
                actionButton.SetBinding(ActionButton.CaptionProperty,
                    ((IMarkupExtension<BindingBase>)new TranslateExtension { Text = "Choose" }).ProvideValue(null));
                // FindAncestor walks up the visual tree because this button's binding context is
                // the filter item, not the view.
                actionButton.SetBinding(ActionButton.CommandProperty,
                    new Binding("PickerSelectCommand", BindingMode.OneTime,
                        source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestor, typeof(LocationView))));
                actionButton.SetBinding(ActionButton.CommandParameterProperty,
                    new Binding("CurrentlySelectedItem", BindingMode.OneWay, source: modernPicker));
                closeSignStackLayout.Children.Add(actionButton);

                locationPicker.Content = closeSignStackLayout;
                return locationPicker;
            }
        }

        private sealed partial class SecondTemplate
        {
            internal object[] parentValues;
            internal LocationView root;
        }
    }
}
