using System.Threading.Tasks;
using Xamarin.Forms;

namespace Loyalty.Mobile.Views.Actions
{
    /// <summary>
    /// After Delay milliseconds fades the target view (or else the element itself) from
    /// SourceOpacity to TargetOpacity.
    /// </summary>
    public class ViewOpacityAnimation : TriggerAction<VisualElement>
    {
        public double SourceOpacity { get; set; }

        public double TargetOpacity { get; set; }

        public double Duration { get; set; } = 250;

        public double Delay { get; set; }

        public TargetViewBindableContainer TargetContainer { get; set; }

        protected override async void Invoke(VisualElement sender)
        {
            var view = TargetContainer?.TargetView ?? sender;
            if (Delay > 0)
                await Task.Delay((int)Delay);
            view.Opacity = SourceOpacity;
            await view.FadeTo(TargetOpacity, (uint)Duration);
        }
    }
}
