/*
 * Builds a horizontal row of a platform CheckBox and a Label, both bound back to this view's own
 * properties, so those bindable properties are the only state. The box shows IsChecked but takes
 * no touches; a tap anywhere on the row goes to one recognizer, which asks SelectCommand to run
 * with the opposite of the current IsChecked. The tick changes only when the bound IsChecked value
 * is updated from outside.
 */
using System.Windows.Input;
using Xamarin.Forms;

namespace Loyalty.Mobile.Views
{
    /// <summary>
    /// A check box with a caption. A tap does not tick it by itself: it executes SelectCommand with
    /// the wanted state, and IsChecked follows the view model.
    /// </summary>
    public class CustomCheckBoxView : DisposableView
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Create(
            nameof(Text), typeof(string), typeof(CustomCheckBoxView));
        public static readonly BindableProperty TextStyleProperty = BindableProperty.Create(
            nameof(TextStyle), typeof(Style), typeof(CustomCheckBoxView));
        public static readonly BindableProperty IsCheckedProperty = BindableProperty.Create(
            nameof(IsChecked), typeof(bool), typeof(CustomCheckBoxView), false);
        public static readonly BindableProperty SelectCommandProperty = BindableProperty.Create(
            nameof(SelectCommand), typeof(ICommand), typeof(CustomCheckBoxView));

        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
        public Style TextStyle { get => (Style)GetValue(TextStyleProperty); set => SetValue(TextStyleProperty, value); }
        public bool IsChecked { get => (bool)GetValue(IsCheckedProperty); set => SetValue(IsCheckedProperty, value); }
        public ICommand SelectCommand { get => (ICommand)GetValue(SelectCommandProperty); set => SetValue(SelectCommandProperty, value); }

        public CustomCheckBoxView()
        {
            // InputTransparent lets touches on the box fall through to the row's tap recognizer,
            // so the box never flips itself.
            var checkBox = new CheckBox { InputTransparent = true, VerticalOptions = LayoutOptions.Center };
            checkBox.SetBinding(CheckBox.IsCheckedProperty, new Binding(nameof(IsChecked), source: this));
            var label = new Label { VerticalOptions = LayoutOptions.Center };
            label.SetBinding(Label.TextProperty, new Binding(nameof(Text), source: this));
            // The caption's Style follows TextStyle, so the label's look can be set from outside
            // the control.
            label.SetBinding(StyleProperty, new Binding(nameof(TextStyle), source: this));

            var layout = new StackLayout { Orientation = StackOrientation.Horizontal, Children = { checkBox, label } };
            // IsChecked is read at tap time, so an unchecked box sends true; with no command bound
            // the tap does nothing, and SelectCommand's CanExecute is not called here.
            layout.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() => SelectCommand?.Execute(!IsChecked))
            });
            Content = layout;
        }

        /// <summary>
        /// Removes the bindings for state and command before the base cleanup, so a disposed view
        /// no longer follows them.
        /// </summary>
        public override void Dispose()
        {
            RemoveBinding(IsCheckedProperty);
            RemoveBinding(SelectCommandProperty);
            base.Dispose();
        }
    }
}
