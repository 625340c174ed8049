/*
 * Routing effect resolved on each platform by the prefixed id passed to base.
 */
using Xamarin.Forms;

namespace Loyalty.Mobile.Views.Effects
{
    public class KeyboardAdaptingEffect : RoutingEffect
    {
        public KeyboardAdaptingEffect() : base($"Valvonix.{nameof(KeyboardAdaptingEffect)}")
        {
        }
    }
}
