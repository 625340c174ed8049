/*
 * Routing effect whose platform implementation is looked up under the prefixed id passed to base.
 */
using Xamarin.Forms;

namespace Loyalty.Mobile.Views.Effects
{
    public class DecimalSeparatorInputEffect : RoutingEffect
    {
        public DecimalSeparatorInputEffect() : base($"Valvonix.{nameof(DecimalSeparatorInputEffect)}")
        {
        }
    }
}
