/*
 * Extends CustomToolbar with a bindable item source and two segment colours. A new ItemsSource is
 * handed to the inherited Items, ApplySelection colours each segment, and Dispose clears two
 * bindings before the base cleanup.
 */
using System.Collections;
using Xamarin.Forms;

namespace Loyalty.Mobile.Views
{
    /// <summary>
    /// A segmented switch: one segment per item of ItemsSource; a tap selects its item, and the
    /// selected segment takes SelectedColor, the others DeselectedColor.
    /// </summary>
    public class SwitchView : CustomToolbar
    {
        /// <summary>
        /// Every change, null included, is assigned straight to the inherited Items, so binding
        /// this property is how items reach the toolbar from XAML or a view model.
        /// </summary>
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(
            nameof(ItemsSource), typeof(IEnumerable), typeof(SwitchView), null,
            propertyChanged: (bindable, oldValue, newValue) => ((SwitchView)bindable).Items = (IEnumerable)newValue);
        public static readonly BindableProperty SelectedColorProperty = BindableProperty.Create(
            nameof(SelectedColor), typeof(Color), typeof(SwitchView), Color.Default);
        public static readonly BindableProperty DeselectedColorProperty = BindableProperty.Create(
            nameof(DeselectedColor), typeof(Color), typeof(SwitchView), Color.Default);

        public IEnumerable ItemsSource { get => (IEnumerable)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public Color SelectedColor { get => (Color)GetValue(SelectedColorProperty); set => SetValue(SelectedColorProperty, value); }
        public Color DeselectedColor { get => (Color)GetValue(DeselectedColorProperty); set => SetValue(DeselectedColorProperty, value); }

        /// <summary>
        /// Only the background colour marks the selection. Both colours default to Color.Default,
        /// so with neither set, selected and deselected segments look the same.
        /// </summary>
        protected override void ApplySelection(View view, bool isSelected)
        {
            view.BackgroundColor = isSelected ? SelectedColor : DeselectedColor;
        }

        public override void Dispose()
        {
            // Both bindings are removed before base.Dispose, so a bound source can no longer push
            // values into a control being torn down. SelectedItemProperty is the inherited one.
            RemoveBinding(ItemsSourceProperty);
            RemoveBinding(SelectedItemProperty);
            base.Dispose();
        }
    }
}
