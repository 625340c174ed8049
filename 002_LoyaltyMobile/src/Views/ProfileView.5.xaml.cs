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
            /// Builds one row per whole-number profile field: a caption on top of a numeric entry,
            /// both bound to the field item set as binding context.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var ifst = new StackLayout();
                // Each row gets its own name scope, so "Label" and "Entry" resolve within this row
                // and do not clash with other rows made from the same template.
                var nameScope = new NameScope();
                NameScope.SetNameScope(ifst, nameScope);

                var Label = new ProfileLabel();
                ((INameScope)nameScope).RegisterName("Label", Label);
                // The element name becomes the StyleId only when none has been set yet.
                if (Label.StyleId == null)
                {
                    Label.StyleId = "Label";
                }

                var ientr = new Entry();
                ((INameScope)nameScope).RegisterName("Entry", ientr);
                if (ientr.StyleId == null)
                {
                    ientr.StyleId = "Entry";
                }

                ifst.SetValue(Element.AutomationIdProperty, "IntegerTemplateStackLayout1");
                ifst.SetValue(Xamarin.Forms.View.MarginProperty, new Thickness(20.0, 10.0, 20.0, 10.0));

                Label.SetValue(Element.AutomationIdProperty, "IntegerTemplateProfileLabel1");
                Label.SetBinding(ProfileLabel.TextProperty, new Binding("Name"));
                Label.SetDynamicResource(VisualElement.StyleProperty, "16CaptionColorRegularLabelStyle");
                Label.SetBinding(ProfileLabel.IsValidProperty, new Binding("IsValid"));
                Label.SetBinding(ProfileLabel.IsRequiredProperty, new Binding("IsRequired"));
                Label.SetBinding(ProfileLabel.ReadOnlyProperty, new Binding("ReadOnly"));
                Label.SetBinding(ProfileLabel.IsEmptyValueProperty, new Binding("IsEmptyValue"));
                Label.SetDynamicResource(ProfileLabel.IsRequiredColorProperty, "RequiredPropertyColor");
                Label.SetDynamicResource(ProfileLabel.IsReadOnlyColorProperty, "ReadOnlyPropertyColor");
                Label.SetDynamicResource(ProfileLabel.DefaultColorProperty, "DefaulyPropertyColor");
                Label.SetDynamicResource(ProfileLabel.InvalidColorProperty, "InvalidPropertyColor");

                // The behaviour reads the caption's state from the caption itself rather than from
                // the field item, so both always show the same state.
                var behav = new RequiredFieldLabelBehavior();
                // The colours are copied once, when the binding is applied. Later changes to these
                // resources on the caption do not reach the behaviour.
                behav.SetBinding(RequiredFieldLabelBehavior.IsRequiredColorProperty, new Binding("IsRequiredColor", BindingMode.OneTime, source: Label));
                behav.SetBinding(RequiredFieldLabelBehavior.IsReadOnlyColorProperty, new Binding("IsReadOnlyColor", BindingMode.OneTime, source: Label));
                behav.SetBinding(RequiredFieldLabelBehavior.DefaultColorProperty, new Binding("DefaultColor", BindingMode.OneTime, source: Label));
                behav.SetBinding(RequiredFieldLabelBehavior.InvalidColorProperty, new Binding("InvalidColor", BindingMode.OneTime, source: Label));
                // State bindings stay one-way, so changes in required, read-only, valid or empty
                // state keep reaching the behaviour after the first render.
                behav.SetBinding(RequiredFieldLabelBehavior.IsRequiredProperty, new Binding("IsRequired", source: Label));
                behav.SetBinding(RequiredFieldLabelBehavior.ReadOnlyProperty, new Binding("ReadOnly", source: Label));
                behav.SetBinding(RequiredFieldLabelBehavior.IsValidProperty, new Binding("IsValid", source: Label));
                behav.SetBinding(RequiredFieldLabelBehavior.IsEmptyValueProperty, new Binding("IsEmptyValue", source: Label));
                Label.Behaviors.Add(behav);
                ifst.Children.Add(Label);

                ientr.SetValue(Element.AutomationIdProperty, "IntegerTemplateEntry1");
                ientr.SetValue(InputView.KeyboardProperty, Keyboard.Numeric);
                ientr.SetValue(Xamarin.Forms.View.HorizontalOptionsProperty, LayoutOptions.FillAndExpand);
                // The two-way converter lets the entry text and the nullable whole-number value
                // update each other.
                ientr.SetBinding(Entry.TextProperty, new Binding("IntValue", BindingMode.TwoWay, new StringToNullableIntConverter()));
                ientr.SetDynamicResource(VisualElement.StyleProperty, "16SpecificColorRegularLabelStyle");

                // Text colour follows validity. Each state has its own trigger, so the colour
                // changes whenever IsValid changes.
                var igtrgr1 = new DataTrigger(typeof(Entry))
                {
                    Binding = new Binding("IsValid"),
                    Value = "False"
                };
                igtrgr1.Setters.Add(new Setter { Property = Entry.TextColorProperty, Value = new DynamicResource("InvalidPropertyColor") });
                ientr.Triggers.Add(igtrgr1);

                var igtrgr2 = new DataTrigger(typeof(Entry))
                {
                    Binding = new Binding("IsValid"),
                    Value = "True"
                };
                igtrgr2.Setters.Add(new Setter { Property = Entry.TextColorProperty, Value = new DynamicResource("RequiredPropertyColor") });
                ientr.Triggers.Add(igtrgr2);

                // ReadOnly is read once, when the binding context is applied. Changing it later
                // neither unlocks nor locks the entry.
                var igtrgr3 = new DataTrigger(typeof(Entry))
                {
                    Binding = new Binding("ReadOnly", BindingMode.OneTime),
                    Value = "True"
                };
                igtrgr3.Setters.Add(new Setter { Property = Entry.TextColorProperty, Value = new DynamicResource("ReadOnlyPropertyColor") });
                // Making the entry input-transparent stops taps and focus, which locks it without
                // disabling it. The read-only colour still applies.
                var igs = new Setter { Property = VisualElement.InputTransparentProperty, Value = true };
                igtrgr3.Setters.Add(igs);
                ientr.Triggers.Add(igtrgr3);

                ifst.Children.Add(ientr);
                return ifst;
            }
        }
    }
}
