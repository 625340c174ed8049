using System.Threading.Tasks;
using Xamarin.Forms;

namespace Loyalty.Mobile.Views.Actions
{
    /// <summary>
    /// Shows SourceVisibility at once and TargetVisibility after Delay milliseconds, so a fade can
    /// run before the element disappears.
    /// </summary>
    public class VisibilityAction : TriggerAction<VisualElement>
    {
        public bool SourceVisibility { get; set; }

        public bool TargetVisibility { get; set; }

        public double Delay { get; set; }

        protected override async void Invoke(VisualElement sender)
        {
            sender.IsVisible = SourceVisibility;
            if (Delay > 0)
                await Task.Delay((int)Delay);
            sender.IsVisible = TargetVisibility;
        }
    }
}
