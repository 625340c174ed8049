/*
 * Every property is registered through Create with a change callback that recomputes the label
 * colour from all inputs. The attached label is kept in _label. Changes made while no label is
 * attached are ignored until OnAttachedTo applies the current values.
 */
using Xamarin.Forms;

namespace Loyalty.Mobile.Views.Behaviors
{
    /// <summary>
    /// Colours a field caption by the field's state: invalid first, then read-only, then required
    /// and still empty, else the default colour.
    /// </summary>
    public class RequiredFieldLabelBehavior : Behavior<Label>
    {
        private Label _label;

        /// <summary>
        /// Defaults to true, so an unbound IsValid never selects InvalidColor.
        /// </summary>
        public static readonly BindableProperty IsValidProperty = Create(nameof(IsValid), typeof(bool), true);
        public static readonly BindableProperty IsRequiredProperty = Create(nameof(IsRequired), typeof(bool), false);
        public static readonly BindableProperty ReadOnlyProperty = Create(nameof(ReadOnly), typeof(bool), false);
        public static readonly BindableProperty IsEmptyValueProperty = Create(nameof(IsEmptyValue), typeof(bool), false);
        /// <summary>
        /// All four colours default to Color.Default, which leaves the label's platform default
        /// text colour until a colour is set.
        /// </summary>
        public static readonly BindableProperty IsRequiredColorProperty = Create(nameof(IsRequiredColor), typeof(Color), Color.Default);
        public static readonly BindableProperty IsReadOnlyColorProperty = Create(nameof(IsReadOnlyColor), typeof(Color), Color.Default);
        public static readonly BindableProperty DefaultColorProperty = Create(nameof(DefaultColor), typeof(Color), Color.Default);
        public static readonly BindableProperty InvalidColorProperty = Create(nameof(InvalidColor), typeof(Color), Color.Default);

        public bool IsValid { get => (bool)GetValue(IsValidProperty); set => SetValue(IsValidProperty, value); }
        public bool IsRequired { get => (bool)GetValue(IsRequiredProperty); set => SetValue(IsRequiredProperty, value); }
        public bool ReadOnly { get => (bool)GetValue(ReadOnlyProperty); set => SetValue(ReadOnlyProperty, value); }
        public bool IsEmptyValue { get => (bool)GetValue(IsEmptyValueProperty); set => SetValue(IsEmptyValueProperty, value); }
        public Color IsRequiredColor { get => (Color)GetValue(IsRequiredColorProperty); set => SetValue(IsRequiredColorProperty, value); }
        public Color IsReadOnlyColor { get => (Color)GetValue(IsReadOnlyColorProperty); set => SetValue(IsReadOnlyColorProperty, value); }
        public Color DefaultColor { get => (Color)GetValue(DefaultColorProperty); set => SetValue(DefaultColorProperty, value); }
        public Color InvalidColor { get => (Color)GetValue(InvalidColorProperty); set => SetValue(InvalidColorProperty, value); }

        /// <summary>
        /// The callback runs when a value changes. It recomputes the colour from every input, not
        /// only the one that changed.
        /// </summary>
        private static BindableProperty Create(string name, System.Type type, object defaultValue)
            => BindableProperty.Create(name, type, typeof(RequiredFieldLabelBehavior), defaultValue,
                propertyChanged: (bindable, oldValue, newValue) => ((RequiredFieldLabelBehavior)bindable).UpdateColor());

        protected override void OnAttachedTo(Label bindable)
        {
            base.OnAttachedTo(bindable);
            _label = bindable;
            // Applies values that were set before attach, when there was no label to colour.
            UpdateColor();
        }

        protected override void OnDetachingFrom(Label bindable)
        {
            // The label keeps its last colour; later changes no longer reach it.
            _label = null;
            base.OnDetachingFrom(bindable);
        }

        private void UpdateColor()
        {
            if (_label == null)
                return;
            // Example: IsValid false with ReadOnly true gives InvalidColor. Valid, not read-only,
            // required and empty gives IsRequiredColor. Required but filled gives DefaultColor.
            _label.TextColor = !IsValid ? InvalidColor
                : ReadOnly ? IsReadOnlyColor
                : IsRequired && IsEmptyValue ? IsRequiredColor
                : DefaultColor;
        }
    }
}
