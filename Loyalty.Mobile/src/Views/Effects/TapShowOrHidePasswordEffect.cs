/*
 * Routing effect whose platform implementation is found by the prefixed id passed to base.
 */
using Xamarin.Forms;

namespace Loyalty.Mobile.Views.Effects
{
    public class TapShowOrHidePasswordEffect : RoutingEffect
    {
        public TapShowOrHidePasswordEffect() : base($"Valvonix.{nameof(TapShowOrHidePasswordEffect)}")
        {
        }
    }
}
