/*
 * A ScrollView subclass whose only addition is a bindable ShiftableView property, read and written
 * through GetValue and SetValue.
 */
using Xamarin.Forms;

namespace Loyalty.Mobile.Views
{
    public class ShiftingScrollView : ScrollView
    {
        public View ShiftableView
        {
            get => (View)GetValue(ShiftableViewProperty);
            set => SetValue(ShiftableViewProperty, value);
        }

        public ShiftingScrollView()
        {

        }

        /// <summary>
        /// No default value is passed, so ShiftableView reads null until it is set or bound.
        /// </summary>
        public static readonly BindableProperty ShiftableViewProperty = BindableProperty.Create(nameof(ShiftableView), typeof(View), typeof(ShiftingScrollView));
    }
}
