/*
 * Builds the visual tree for one integer field row on the profile screen: a vertical stack holding
 * a caption label and a numeric entry, both bound to the row's binding context (Name, IsValid,
 * IsRequired, ReadOnly, IsEmptyValue, IntValue). The label takes its state colors from dynamic
 * resources, and a RequiredFieldLabelBehavior reads those colors and state values back from the
 * label itself. The entry edits IntValue two-way, and data triggers recolor it or block input
 * according to validity and read-only state. Each call returns a new, independent tree.
 */
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;
using Loyalty.Mobile.Views.Behaviors;
using Loyalty.Mobile.Views.Converters;

namespace Loyalty.Mobile.Views
{
    public partial class ProfileView : DisposableView
    {
        private sealed partial class IntegerTemplateFactory
        {
            /// <summary>
            /// Returns the root StackLayout typed as object; a fresh name scope per call keeps the
            /// "Label" and "Entry" names unique within each generated row.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var rowLayout = new StackLayout();
                var nameScope = new NameScope();
                NameScope.SetNameScope(rowLayout, nameScope);

                var captionLabel = new ProfileLabel();
                ((INameScope)nameScope).RegisterName("Label", captionLabel);
                // StyleId falls back to the registered name only when nothing has set it yet.
                if (captionLabel.StyleId == null)
                {
                    captionLabel.StyleId = "Label";
                }

                var entry = new Entry();
                ((INameScope)nameScope).RegisterName("Entry", entry);
                if (entry.StyleId == null)
                {
                    entry.StyleId = "Entry";
                }

                rowLayout.SetValue(Element.AutomationIdProperty, "IntegerTemplateStackLayout1");
                rowLayout.SetValue(Xamarin.Forms.View.MarginProperty, new Thickness(20.0, 10.0, 20.0, 10.0));

                captionLabel.SetValue(Element.AutomationIdProperty, "IntegerTemplateProfileLabel1");
                // These bindings carry no explicit source, so they resolve against the row's
                // binding context inherited through the stack.
                captionLabel.SetBinding(ProfileLabel.TextProperty, new Binding("Name"));
                captionLabel.SetDynamicResource(VisualElement.StyleProperty, "16CaptionColorRegularLabelStyle");
                captionLabel.SetBinding(ProfileLabel.IsValidProperty, new Binding("IsValid"));
                captionLabel.SetBinding(ProfileLabel.IsRequiredProperty, new Binding("IsRequired"));
                captionLabel.SetBinding(ProfileLabel.ReadOnlyProperty, new Binding("ReadOnly"));
                captionLabel.SetBinding(ProfileLabel.IsEmptyValueProperty, new Binding("IsEmptyValue"));
                captionLabel.SetDynamicResource(ProfileLabel.IsRequiredColorProperty, "RequiredPropertyColor");
                captionLabel.SetDynamicResource(ProfileLabel.IsReadOnlyColorProperty, "ReadOnlyPropertyColor");
                captionLabel.SetDynamicResource(ProfileLabel.DefaultColorProperty, "DefaulyPropertyColor");
                captionLabel.SetDynamicResource(ProfileLabel.InvalidColorProperty, "InvalidPropertyColor");

                // Every behavior binding uses the label as its source. The four colors are
                // OneTime, so each is read once when the binding is applied and later changes on
                // the label are not passed on. The four state values use the default mode and keep
                // following the label.
                var behav = new RequiredFieldLabelBehavior();
                behav.SetBinding(RequiredFieldLabelBehavior.IsRequiredColorProperty, new Binding("IsRequiredColor", BindingMode.OneTime, source: captionLabel));
                behav.SetBinding(RequiredFieldLabelBehavior.IsReadOnlyColorProperty, new Binding("IsReadOnlyColor", BindingMode.OneTime, source: captionLabel));
                behav.SetBinding(RequiredFieldLabelBehavior.DefaultColorProperty, new Binding("DefaultColor", BindingMode.OneTime, source: captionLabel));
                behav.SetBinding(RequiredFieldLabelBehavior.InvalidColorProperty, new Binding("InvalidColor", BindingMode.OneTime, source: captionLabel));
                behav.SetBinding(RequiredFieldLabelBehavior.IsRequiredProperty, new Binding("IsRequired", source: captionLabel));
                behav.SetBinding(RequiredFieldLabelBehavior.ReadOnlyProperty, new Binding("ReadOnly", source: captionLabel));
                behav.SetBinding(RequiredFieldLabelBehavior.IsValidProperty, new Binding("IsValid", source: captionLabel));
                behav.SetBinding(RequiredFieldLabelBehavior.IsEmptyValueProperty, new Binding("IsEmptyValue", source: captionLabel));
                // Attaching the behavior after the label's properties and resources are set means
                // it is added to a label that is already configured.
                captionLabel.Behaviors.Add(behav);
                rowLayout.Children.Add(captionLabel);

                entry.SetValue(Element.AutomationIdProperty, "IntegerTemplateEntry1");
                entry.SetValue(InputView.KeyboardProperty, Keyboard.Numeric);
                entry.SetValue(Xamarin.Forms.View.HorizontalOptionsProperty, LayoutOptions.FillAndExpand);
                // Text and IntValue are linked in both directions through
                // StringToNullableIntConverter, so typed text reaches IntValue as a nullable int.
                entry.SetBinding(Entry.TextProperty, new Binding("IntValue", BindingMode.TwoWay, new StringToNullableIntConverter()));
                entry.SetDynamicResource(VisualElement.StyleProperty, "16SpecificColorRegularLabelStyle");

                // The trigger's Value is compared against the bound IsValid; on a match, the text
                // color switches to the invalid resource.
                var invalidTrigger = new DataTrigger(typeof(Entry))
                {
                    Binding = new Binding("IsValid"),
                    Value = "False"
                };
                invalidTrigger.Setters.Add(new Setter { Property = Entry.TextColorProperty, Value = new DynamicResource("InvalidPropertyColor") });
                entry.Triggers.Add(invalidTrigger);

                var validTrigger = new DataTrigger(typeof(Entry))
                {
                    Binding = new Binding("IsValid"),
                    Value = "True"
                };
                validTrigger.Setters.Add(new Setter { Property = Entry.TextColorProperty, Value = new DynamicResource("RequiredPropertyColor") });
                entry.Triggers.Add(validTrigger);

                // ReadOnly is read OneTime, so this trigger follows the value present when the
                // binding is applied rather than later changes.
                var readOnlyTrigger = new DataTrigger(typeof(Entry))
                {
                    Binding = new Binding("ReadOnly", BindingMode.OneTime),
                    Value = "True"
                };
                readOnlyTrigger.Setters.Add(new Setter { Property = Entry.TextColorProperty, Value = new DynamicResource("ReadOnlyPropertyColor") });
                // Besides graying the text, InputTransparent makes the entry ignore touch input,
                // so a read-only field cannot be edited.
                var inputTransparentSetter = new Setter { Property = VisualElement.InputTransparentProperty, Value = true };
                readOnlyTrigger.Setters.Add(inputTransparentSetter);
                entry.Triggers.Add(readOnlyTrigger);

                rowLayout.Children.Add(entry);
                return rowLayout;
            }
        }
    }
}
