/*
 * Builds the item template for a boolean profile field: a label showing the field's name above a
 * switch bound to its value, inside a margined vertical stack. The label takes the item's
 * validity, required, read-only and empty-value flags, plus four state colors from dynamic
 * resources. A RequiredFieldLabelBehavior on the label reads all of these from the label itself
 * rather than from the item.
 */
using Xamarin.CommunityToolkit.Converters;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Loyalty.Mobile.ViewModels.Profile;
using Loyalty.Mobile.Views.Behaviors;

namespace Loyalty.Mobile.Views
{
    public partial class ProfileView : DisposableView
    {
        #region Templates region

        /// <summary>
        /// Each control is created inside the template's lambda, so every rendered item gets its
        /// own label, behavior and switch.
        /// </summary>
        private static DataTemplate CreateBoolTemplate()
        {
            return new DataTemplate(() =>
            {
                var label = new ProfileLabel
                {
                    StyleId = "Label",
                    AutomationId = "BoolTemplateProfileLabel1"
                };
                label.SetBinding(Label.TextProperty, "Name");
                // A dynamic resource, unlike a static one, lets the style follow later changes to
                // the resource dictionary.
                label.SetDynamicResource(VisualElement.StyleProperty, "16CaptionColorRegularLabelStyle");
                label.SetBinding(ProfileLabel.IsValidProperty, "IsValid");
                label.SetBinding(ProfileLabel.IsRequiredProperty, "IsRequired");
                label.SetBinding(ProfileLabel.ReadOnlyProperty, "ReadOnly");
                label.SetBinding(ProfileLabel.IsEmptyValueProperty, "IsEmptyValue");
                label.SetDynamicResource(ProfileLabel.IsRequiredColorProperty, "RequiredPropertyColor");
                label.SetDynamicResource(ProfileLabel.IsReadOnlyColorProperty, "ReadOnlyPropertyColor");
                label.SetDynamicResource(ProfileLabel.DefaultColorProperty, "DefaulyPropertyColor");
                label.SetDynamicResource(ProfileLabel.InvalidColorProperty, "InvalidPropertyColor");

                var behavior = new RequiredFieldLabelBehavior();
                // The four colors are bound OneTime from the label, so the behavior copies them
                // once and is not told of later changes to the label's colors.
                behavior.SetBinding(RequiredFieldLabelBehavior.IsRequiredColorProperty,
                    new Binding("IsRequiredColor", BindingMode.OneTime, source: label));
                behavior.SetBinding(RequiredFieldLabelBehavior.IsReadOnlyColorProperty,
                    new Binding("IsReadOnlyColor", BindingMode.OneTime, source: label));
                behavior.SetBinding(RequiredFieldLabelBehavior.DefaultColorProperty,
                    new Binding("DefaultColor", BindingMode.OneTime, source: label));
                behavior.SetBinding(RequiredFieldLabelBehavior.InvalidColorProperty,
                    new Binding("InvalidColor", BindingMode.OneTime, source: label));
                // The state bindings are not OneTime, so unlike the colors they can keep following
                // the label as the item's flags change.
                behavior.SetBinding(RequiredFieldLabelBehavior.IsRequiredProperty,
                    new Binding("IsRequired", source: label));
                behavior.SetBinding(RequiredFieldLabelBehavior.ReadOnlyProperty,
                    new Binding("ReadOnly", source: label));
                behavior.SetBinding(RequiredFieldLabelBehavior.IsValidProperty,
                    new Binding("IsValid", source: label));
                behavior.SetBinding(RequiredFieldLabelBehavior.IsEmptyValueProperty,
                    new Binding("IsEmptyValue", source: label));
                label.Behaviors.Add(behavior);

                var toggle = new Switch
                {
                    AutomationId = "BoolTemplateSwitch1",
                    VerticalOptions = LayoutOptions.End,
                    HorizontalOptions = LayoutOptions.EndAndExpand
                };
                // TwoWay writes each toggle back to the item's BooleanValue.
                toggle.SetBinding(Switch.IsToggledProperty, "BooleanValue", BindingMode.TwoWay);
                // The converter inverts ReadOnly, so a read-only item (ReadOnly true) gets a
                // disabled switch.
                toggle.SetBinding(VisualElement.IsEnabledProperty, "ReadOnly", converter: new InvertedBoolConverter());

                // StackLayout stacks vertically by default, placing the label above the switch,
                // with 20 units of margin at the sides and 10 above and below.
                var layout = new StackLayout
                {
                    AutomationId = "BoolTemplateStackLayout1",
                    Margin = new Thickness(20, 10, 20, 10)
                };
                layout.Children.Add(label);
                layout.Children.Add(toggle);

                return layout;
            });
        }

        #endregion
    }
}
