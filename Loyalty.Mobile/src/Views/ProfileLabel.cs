/*
 * A Label subclass that only stores bindable state and colour settings for a profile field
 * caption. It has no logic of its own, so the text colour changes only when another component
 * reads IsValid, IsRequired, ReadOnly and IsEmptyValue and picks one of the four colours.
 */
using Xamarin.Forms;

namespace Loyalty.Mobile.Views
{
    /// <summary>
    /// The caption of a profile field; carries the field's state and the colours for each state,
    /// which a RequiredFieldLabelBehavior turns into the text colour.
    /// </summary>
    public class ProfileLabel : Label
    {
        /// <summary>
        /// Defaults to true, so a label counts as valid until something sets it to false; the other
        /// three flags default to false.
        /// </summary>
        public static readonly BindableProperty IsValidProperty = BindableProperty.Create(nameof(IsValid), typeof(bool), typeof(ProfileLabel), true);
        public static readonly BindableProperty IsRequiredProperty = BindableProperty.Create(nameof(IsRequired), typeof(bool), typeof(ProfileLabel));
        public static readonly BindableProperty ReadOnlyProperty = BindableProperty.Create(nameof(ReadOnly), typeof(bool), typeof(ProfileLabel));
        public static readonly BindableProperty IsEmptyValueProperty = BindableProperty.Create(nameof(IsEmptyValue), typeof(bool), typeof(ProfileLabel));
        /// <summary>
        /// All four colour properties default to Color.Default, the element's own default colour,
        /// so a state whose colour is never set leaves the label looking like an ordinary label.
        /// </summary>
        public static readonly BindableProperty IsRequiredColorProperty = BindableProperty.Create(nameof(IsRequiredColor), typeof(Color), typeof(ProfileLabel), Color.Default);
        public static readonly BindableProperty IsReadOnlyColorProperty = BindableProperty.Create(nameof(IsReadOnlyColor), typeof(Color), typeof(ProfileLabel), Color.Default);
        public static readonly BindableProperty DefaultColorProperty = BindableProperty.Create(nameof(DefaultColor), typeof(Color), typeof(ProfileLabel), Color.Default);
        public static readonly BindableProperty InvalidColorProperty = BindableProperty.Create(nameof(InvalidColor), typeof(Color), typeof(ProfileLabel), Color.Default);

        /// <summary>
        /// Each wrapper reads and writes through its BindableProperty, so bindings, styles and
        /// behaviors see the same value as code that uses the CLR property.
        /// </summary>
        public bool IsValid { get => (bool)GetValue(IsValidProperty); set => SetValue(IsValidProperty, value); }
        public bool IsRequired { get => (bool)GetValue(IsRequiredProperty); set => SetValue(IsRequiredProperty, value); }
        public bool ReadOnly { get => (bool)GetValue(ReadOnlyProperty); set => SetValue(ReadOnlyProperty, value); }
        public bool IsEmptyValue { get => (bool)GetValue(IsEmptyValueProperty); set => SetValue(IsEmptyValueProperty, value); }
        public Color IsRequiredColor { get => (Color)GetValue(IsRequiredColorProperty); set => SetValue(IsRequiredColorProperty, value); }
        public Color IsReadOnlyColor { get => (Color)GetValue(IsReadOnlyColorProperty); set => SetValue(IsReadOnlyColorProperty, value); }
        public Color DefaultColor { get => (Color)GetValue(DefaultColorProperty); set => SetValue(DefaultColorProperty, value); }
        public Color InvalidColor { get => (Color)GetValue(InvalidColorProperty); set => SetValue(InvalidColorProperty, value); }
    }
}
