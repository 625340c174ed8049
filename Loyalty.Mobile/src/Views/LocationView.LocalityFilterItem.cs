/*
 * Builds in code the view for a locality filter item: a vertical stack with a title label and an
 * underlined selected-locality label, both bound to the item's binding context. Tapping the stack
 * runs the context's PressedCommand. A data trigger on IsAvailable fades the stack and makes it
 * ignore input while the item is unavailable, and undoes both when it becomes available again.
 */
using Loyalty.Mobile.Views.Actions;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Loyalty.Mobile.Views
{
    public partial class LocationView : DisposableView
    {
        private static View CreateLocalityFilterTemplate()
        {
            var layout = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Padding = new Thickness(10, 0),
                HorizontalOptions = LayoutOptions.Start,
                Spacing = 0
            };

            var title = new Label
            {
                StyleId = "Title",
                InputTransparent = true,
                VerticalOptions = LayoutOptions.Center,
                VerticalTextAlignment = TextAlignment.Center
            };

            var selectedLocalityTitle = new Label
            {
                StyleId = "SelectedLocalityTitle",
                InputTransparent = true,
                VerticalOptions = LayoutOptions.Center,
                VerticalTextAlignment = TextAlignment.Center,
                TextDecorations = TextDecorations.Underline
            };

            // The two labels are registered under the same names as their StyleId values, in a
            // name scope set on the stack.
            var nameScope = new NameScope();
            NameScope.SetNameScope(layout, nameScope);
            ((INameScope)nameScope).RegisterName("Title", title);
            ((INameScope)nameScope).RegisterName("SelectedLocalityTitle", selectedLocalityTitle);

            var tapGesture = new TapGestureRecognizer();
            // OneTime means the command is taken when the binding context is applied; later
            // changes to PressedCommand on the same context are not picked up.
            tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("PressedCommand", BindingMode.OneTime));
            layout.GestureRecognizers.Add(tapGesture);

            // Enters when IsAvailable matches False; the exit actions mirror the enter actions
            // exactly, so opacity and input return to 1 and false.
            var unavailableTrigger = new DataTrigger(typeof(StackLayout))
            {
                Binding = new Binding("IsAvailable", BindingMode.OneWay),
                Value = "False"
            };
            // Over 150 ms the opacity goes from 1 to 0.5; the next action makes the stack
            // input-transparent, so taps no longer reach the gesture recognizer.
            unavailableTrigger.EnterActions.Add(new OpacityAnimation
            {
                SourceOpacity = 1,
                TargetOpacity = 0.5,
                Duration = 150
            });
            unavailableTrigger.EnterActions.Add(new InputTransparentAction
            {
                SourceInputTransparent = false,
                TargetInputTransparent = true
            });
            unavailableTrigger.ExitActions.Add(new OpacityAnimation
            {
                SourceOpacity = 0.5,
                TargetOpacity = 1,
                Duration = 150
            });
            unavailableTrigger.ExitActions.Add(new InputTransparentAction
            {
                SourceInputTransparent = true,
                TargetInputTransparent = false
            });
            layout.Triggers.Add(unavailableTrigger);

            // Dynamic resources are looked up by key at run time and re-applied if the resource
            // dictionary entry changes.
            title.SetDynamicResource(VisualElement.StyleProperty, "16CaptionColorRegularLabelStyle");
            title.SetDynamicResource(Label.TextColorProperty, "SpecificColor");
            title.SetBinding(Label.TextProperty, new Binding("Title", BindingMode.OneTime));
            layout.Children.Add(title);

            selectedLocalityTitle.SetDynamicResource(VisualElement.StyleProperty, "16CaptionColorRegularLabelStyle");
            selectedLocalityTitle.SetDynamicResource(Label.TextColorProperty, "LinkColor");
            selectedLocalityTitle.SetBinding(Label.TextProperty, new Binding("SelectedLocalityTitle", BindingMode.TwoWay));
            layout.Children.Add(selectedLocalityTitle);

            return layout;
        }
    }
}
