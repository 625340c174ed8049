/*
 * A trigger action that starts a fade on the element it runs on.
 */
using Xamarin.Forms;

namespace Loyalty.Mobile.Views.Actions
{
    /// <summary>
    /// Fades the element from SourceOpacity to TargetOpacity.
    /// </summary>
    public class OpacityAnimation : TriggerAction<VisualElement>
    {
        public double SourceOpacity { get; set; }

        public double TargetOpacity { get; set; }

        /// <summary>
        /// Given in milliseconds and truncated to uint when the fade starts.
        /// </summary>
        public double Duration { get; set; } = 250;

        protected override void Invoke(VisualElement sender)
        {
            // Setting the start value first makes every fade begin at SourceOpacity, whatever the
            // current opacity.
            sender.Opacity = SourceOpacity;
            sender.FadeTo(TargetOpacity, (uint)Duration);
        }
    }
}
