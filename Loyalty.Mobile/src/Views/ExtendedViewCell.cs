/*
 * Xamarin.Forms view cell that holds a bindable selected-background color and a plain reset flag;
 * the class itself never reads either value.
 */
using Xamarin.Forms;

namespace Loyalty.Mobile.Views
{
    public class ExtendedViewCell : ViewCell
    {
        public Color SelectedBackgroundColor
        {
            get => (Color)GetValue(SelectedBackgroundColorProperty);
            set => SetValue(SelectedBackgroundColorProperty, value);
        }

        /// <summary>
        /// Plain auto-property rather than a bindable one, so it cannot be the target of a binding.
        /// </summary>
        public bool ShouldResetSelectionStyle
        {
            get;
            set;
        }

        public ExtendedViewCell()
        {
        }

        /// <summary>
        /// Unset cells report Color.Default rather than a concrete color.
        /// </summary>
        public static readonly BindableProperty SelectedBackgroundColorProperty =
            BindableProperty.Create(
                propertyName: nameof(SelectedBackgroundColor),
                returnType: typeof(Color),
                declaringType: typeof(ExtendedViewCell),
                defaultValue: Xamarin.Forms.Color.Default,
                defaultBindingMode: BindingMode.OneWay);
    }
}
