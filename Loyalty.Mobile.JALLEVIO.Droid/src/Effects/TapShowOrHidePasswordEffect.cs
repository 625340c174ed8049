/*
 * Adds show/hide password behaviour to an entry: it puts the show-password icon at the end of the
 * native EditText and lets OnDrawableTouchListener toggle masking on taps over it.
 */
using Android.Text.Method;
using Android.Widget;
using Loyalty.Mobile.Views;
using Xamarin.Forms.Platform.Android;

[assembly: Xamarin.Forms.ExportEffect(typeof(Loyalty.Mobile.JALLEVIO.Droid.Effects.TapShowOrHidePasswordEffect), nameof(Loyalty.Mobile.JALLEVIO.Droid.Effects.TapShowOrHidePasswordEffect))]
namespace Loyalty.Mobile.JALLEVIO.Droid.Effects
{
    public class TapShowOrHidePasswordEffect : PlatformEffect
    {
        protected override void OnAttached()
        {
            ConfigureControl();
        }

        protected override void OnDetached()
        {
        }

        private void ConfigureControl()
        {
            // The cast throws if the effect is used on a control that is not an EditText.
            EditText editText = (EditText)Control;
            editText.SetCompoundDrawablesRelativeWithIntrinsicBounds(0, 0, Resource.Drawable.ic_showPassword, 0);

            editText.SetOnTouchListener(new OnDrawableTouchListener());
        }
    }
}
