/*
 * On attach, switches a native text control to a numeric keyboard that allows a decimal separator;
 * controls that are not TextViews are left unchanged.
 */
using Android.Text;
using Android.Widget;
using Xamarin.Forms.Platform.Android;

[assembly: Xamarin.Forms.ExportEffect(typeof(Loyalty.Mobile.JALLEVIO.Droid.Effects.DecimalSeparatorInputEffect), nameof(Loyalty.Mobile.JALLEVIO.Droid.Effects.DecimalSeparatorInputEffect))]
namespace Loyalty.Mobile.JALLEVIO.Droid.Effects
{
    public class DecimalSeparatorInputEffect : PlatformEffect
    {
        protected override void OnAttached()
        {
            if (!(Control is TextView textView))
            {
                return;
            }

            // Replaces the whole input type, so any earlier flags on the control are dropped.
            textView.InputType = InputTypes.ClassNumber | InputTypes.NumberFlagDecimal;
        }

        protected override void OnDetached()
        {
        }
    }
}
