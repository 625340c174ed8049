/*
 * A trigger action that writes two configured values in turn to the InputTransparent flag of the
 * element it runs on.
 */
using Xamarin.Forms;

namespace Loyalty.Mobile.Views.Actions
{
    /// <summary>
    /// Sets SourceInputTransparent, then TargetInputTransparent, on the element.
    /// </summary>
    public class InputTransparentAction : TriggerAction<VisualElement>
    {
        public bool SourceInputTransparent { get; set; }

        public bool TargetInputTransparent { get; set; }

        protected override void Invoke(VisualElement sender)
        {
            sender.InputTransparent = SourceInputTransparent;
            // Only this second value stays on the element; the first one is seen only by handlers
            // reacting to the change.
            sender.InputTransparent = TargetInputTransparent;
        }
    }
}
