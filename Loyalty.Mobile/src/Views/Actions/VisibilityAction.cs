using System.Threading.Tasks;
using Xamarin.Forms;

namespace Loyalty.Mobile.Views.Actions
{
    /// <summary>
    /// Shows SourceVisibility at once and TargetVisibility after Delay milliseconds, so a fade can
    /// run before the element disappears. A later invocation on the element (of this action or of
    /// another one) overtakes the delayed value, which is then not applied.
    /// </summary>
    public class VisibilityAction : TriggerAction<VisualElement>
    {
        private static readonly BindableProperty InvocationProperty = BindableProperty.CreateAttached(
            "Invocation", typeof(object), typeof(VisibilityAction), null);

        public bool SourceVisibility { get; set; }

        public bool TargetVisibility { get; set; }

        public double Delay { get; set; }

        protected override async void Invoke(VisualElement sender)
        {
            var invocation = new object();
            sender.SetValue(InvocationProperty, invocation);
            sender.IsVisible = SourceVisibility;
            if (Delay > 0)
                await Task.Delay((int)Delay);
            if (sender.GetValue(InvocationProperty) == invocation)
                sender.IsVisible = TargetVisibility;
        }
    }
}
