using Xamarin.Forms;

namespace Loyalty.Mobile.Views.Actions
{
    /// <summary>
    /// Removes the swipe items on the left of a notification once it is read.
    /// </summary>
    public class ClearNotificationLeftItemsAction : TriggerAction<SwipeView>
    {
        protected override void Invoke(SwipeView sender)
        {
            sender.LeftItems?.Clear();
        }
    }
}
