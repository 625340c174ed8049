/*
 * A CollectionView that receives motion callbacks through IMotionEventAction but acts only on
 * release, turning OnUp into the OnTouchUp event.
 */
using System;
using Xamarin.Forms;
using Loyalty.Mobile.Views.Abstract;

namespace Loyalty.Mobile.Views
{
    public class ScrollableCollectionView : CollectionView, IMotionEventAction
    {
        public event EventHandler OnTouchUp;

        public bool IsScrollAllowed { get; set; } = false;

        public void OnDown()
        {

        }

        public void OnMove(double x, double y)
        {

        }

        public void OnUp()
        {
            // No event is raised when no handler is attached.
            OnTouchUp?.Invoke(this, EventArgs.Empty);
        }
    }
}
