/*
 * Registers bindable properties on the profile view for a background color and two picker
 * visibility flags, all bound two-way; each flag routes value changes to its own changed callback.
 */
using Loyalty.Mobile.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Loyalty.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProfileView : DisposableView
    {
        /// <summary>
        /// Two-way mode lets the view write color changes back to the bound source, as well as
        /// receive them.
        /// </summary>
        public static readonly BindableProperty DynamicTonnedBackgroundColorProperty = BindableProperty.Create(nameof(DynamicTonnedBackgroundColor), typeof(Color), typeof(ProfileView), null, BindingMode.TwoWay);

        /// <summary>
        /// Xamarin.Forms calls the handler with the view, old value and new value when the flag
        /// changes.
        /// </summary>
        public static readonly BindableProperty IsDatePickerVisibleProperty = BindableProperty.Create(nameof(IsDatePickerVisible), typeof(bool), typeof(ProfileView), null, BindingMode.TwoWay, null, IsDatePickerVisiblePropertyChanged);

        /// <summary>
        /// Follows the date picker flag but uses its own change handler.
        /// </summary>
        public static readonly BindableProperty IsEnumPickerVisibleProperty = BindableProperty.Create(nameof(IsEnumPickerVisible), typeof(bool), typeof(ProfileView), null, BindingMode.TwoWay, null, IsEnumPickerVisiblePropertyChanged);
    }
}
