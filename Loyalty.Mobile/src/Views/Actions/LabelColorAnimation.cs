using Loyalty.Mobile.Views.Extensions;
using Xamarin.Forms;

namespace Loyalty.Mobile.Views.Actions
{
    /// <summary>
    /// Shifts the text color of the label from its current one to the color of BindableContainer.
    /// </summary>
    public class LabelColorAnimation : TriggerAction<Label>
    {
        public double Duration { get; set; } = 250;

        public BindableContainer BindableContainer { get; set; }

        protected override void Invoke(Label sender)
        {
            if (BindableContainer == null)
                return;

            sender.ShiftColorTo(sender.TextColor, BindableContainer.Color, x => sender.TextColor = x, (uint)Duration);
        }
    }
}
