/*
 * Builds one item's visual tree for a profile data template. Each item is a padded StackLayout
 * holding a ProfileLabel whose text and state flags bind to the item's data and whose colours come
 * from dynamic resources. A RequiredFieldLabelBehavior on the label takes its colours and state
 * from the label itself, not from the item data.
 */
namespace Loyalty.Mobile.Views {
    using global::Xamarin.Forms;
    using Loyalty.Mobile.Views.Behaviors;

    public partial class ProfileView : DisposableView {
        private sealed partial class LabelTemplateLoader {
            internal object LoadDataTemplate() {
                // Thickness takes left, top, right, bottom, so this is 20 on each side and 10
                // above and below.
                var stackLayout = new StackLayout {
                    AutomationId = "LabelTemplateStackLayout1",
                    Margin = new Thickness(20, 10, 20, 10)
                };

                var label = new ProfileLabel {
                    StyleId = "Label",
                    AutomationId = "LabelTemplateProfileLabel1"
                };
                // These bindings give only a path, so they resolve against whatever BindingContext
                // the templated item inherits.
                label.SetBinding(Label.TextProperty, "Name");
                // A dynamic resource keeps following the resource dictionary, so the style and
                // colours update if a key is replaced at runtime.
                label.SetDynamicResource(VisualElement.StyleProperty, "16CaptionColorRegularLabelStyle");
                label.SetBinding(ProfileLabel.IsValidProperty, "IsValid");
                label.SetBinding(ProfileLabel.IsRequiredProperty, "IsRequired");
                label.SetBinding(ProfileLabel.ReadOnlyProperty, "ReadOnly");
                label.SetDynamicResource(ProfileLabel.IsRequiredColorProperty, "RequiredPropertyColor");
                label.SetDynamicResource(ProfileLabel.IsReadOnlyColorProperty, "ReadOnlyPropertyColor");
                label.SetDynamicResource(ProfileLabel.DefaultColorProperty, "DefaulyPropertyColor");
                label.SetDynamicResource(ProfileLabel.InvalidColorProperty, "InvalidPropertyColor");

                var behavior = new RequiredFieldLabelBehavior();
                // The four colour bindings are OneTime, so the behavior copies the label's colours
                // when the binding applies; later colour changes on the label do not reach it.
                behavior.SetBinding(RequiredFieldLabelBehavior.IsRequiredColorProperty, new Binding("IsRequiredColor", BindingMode.OneTime, source: label));
                behavior.SetBinding(RequiredFieldLabelBehavior.IsReadOnlyColorProperty, new Binding("IsReadOnlyColor", BindingMode.OneTime, source: label));
                behavior.SetBinding(RequiredFieldLabelBehavior.DefaultColorProperty, new Binding("DefaultColor", BindingMode.OneTime, source: label));
                behavior.SetBinding(RequiredFieldLabelBehavior.InvalidColorProperty, new Binding("InvalidColor", BindingMode.OneTime, source: label));
                // These state bindings use the default mode, so the behavior keeps tracking the
                // label's current flags.
                behavior.SetBinding(RequiredFieldLabelBehavior.IsRequiredProperty, new Binding("IsRequired", source: label));
                behavior.SetBinding(RequiredFieldLabelBehavior.ReadOnlyProperty, new Binding("ReadOnly", source: label));
                behavior.SetBinding(RequiredFieldLabelBehavior.IsValidProperty, new Binding("IsValid", source: label));
                behavior.SetBinding(RequiredFieldLabelBehavior.IsEmptyValueProperty, new Binding("IsEmptyValue", source: label));

                label.Behaviors.Add(behavior);
                stackLayout.Children.Add(label);
                return stackLayout;
            }
        }
    }
}
