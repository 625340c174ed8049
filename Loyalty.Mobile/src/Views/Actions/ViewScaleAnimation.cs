using Xamarin.Forms;

namespace Loyalty.Mobile.Views.Actions
{
    /// <summary>
    /// Scales the target view (or else the element itself) from SourceScale to DesiredScale.
    /// </summary>
    public class ViewScaleAnimation : TriggerAction<VisualElement>
    {
        public double SourceScale { get; set; }

        public double DesiredScale { get; set; }

        public double Duration { get; set; } = 250;

        public TargetViewBindableContainer TargetContainer { get; set; }

        protected override void Invoke(VisualElement sender)
        {
            var view = TargetContainer?.TargetView ?? sender;
            view.Scale = SourceScale;
            view.ScaleTo(DesiredScale, (uint)Duration);
        }
    }
}
