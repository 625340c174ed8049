/*
 * Builds one list item view in code: a centered label showing the bound item's Title, whose style
 * swaps between two dynamic resources when the visual state manager moves it to Selected or
 * Normal.
 */
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Loyalty.Mobile.Views {
    public partial class LocationView : DisposableView {
        private sealed partial class ChapterItemTemplateFactory {
            internal object LoadDataTemplate() {
                var label = new Label {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    HorizontalTextAlignment = TextAlignment.Center
                };

                // Sets the starting style to the same resource as the Normal state, so the label
                // is styled before any state is entered.
                label.SetDynamicResource(Label.StyleProperty, "18SpecificColorRegularLabelStyle");
                // No source is given, so Title resolves against the label's BindingContext.
                label.SetBinding(Label.TextProperty, "Title");

                var selectedState = new VisualState {
                    Name = "Selected",
                    TargetType = typeof(Label)
                };
                // A DynamicResource value keeps the setter tied to the key, so a later change to
                // that resource entry still reaches the label.
                selectedState.Setters.Add(new Setter {
                    Property = Label.StyleProperty,
                    Value = new DynamicResource("18ButtonTextColorRegularLabelStyle")
                });

                var normalState = new VisualState {
                    Name = "Normal",
                    TargetType = typeof(Label)
                };
                normalState.Setters.Add(new Setter {
                    Property = Label.StyleProperty,
                    Value = new DynamicResource("18SpecificColorRegularLabelStyle")
                });

                var commonStateGroup = new VisualStateGroup {
                    Name = "CommonStateGroup"
                };
                commonStateGroup.States.Add(selectedState);
                commonStateGroup.States.Add(normalState);

                VisualStateManager.SetVisualStateGroups(label,
                    new VisualStateGroupList() {
                        commonStateGroup
                    });

                // Each call builds a new label with its own state group list.
                return label;
            }
        }
    }
}
