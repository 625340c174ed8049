/*
 * Routing effect resolved on each platform by the prefixed id.
 */
using Xamarin.Forms;

namespace Loyalty.Mobile.Views.Effects
{
    public class TapEffect : RoutingEffect
    {
        public TapEffect() : base($"Valvonix.{nameof(TapEffect)}")
        {
        }
    }
}
