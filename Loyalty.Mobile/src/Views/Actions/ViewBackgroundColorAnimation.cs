using Loyalty.Mobile.Views.Extensions;
using Xamarin.Forms;

namespace Loyalty.Mobile.Views.Actions
{
    /// <summary>
    /// Shifts the background color of the element from its current one to TargetColor.
    /// </summary>
    public class ViewBackgroundColorAnimation : TriggerAction<VisualElement>
    {
        public Color TargetColor { get; set; }

        public double Duration { get; set; } = 250;

        protected override void Invoke(VisualElement sender)
        {
            sender.ShiftColorTo(sender.BackgroundColor, TargetColor, x => sender.BackgroundColor = x, (uint)Duration);
        }
    }
}
