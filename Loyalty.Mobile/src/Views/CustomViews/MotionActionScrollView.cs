/*
 * ScrollView that reports press, release and vertical movement. Once a gesture moves horizontally,
 * it latches, so later vertical moves in that gesture stay silent.
 */
using Loyalty.Mobile.Views.Abstract;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Loyalty.Mobile.Views.CustomViews
{
    public class MotionActionScrollView : ScrollView, IMotionEventAction
    {
        private bool _isMovingHorizontally;
        public event EventHandler OnPress;
        public event EventHandler OnMovingVertically;
        public event EventHandler OnRelease;

        public void OnDown()
        {
            OnPress?.Invoke(this, EventArgs.Empty);
        }

        public void OnMove(double x, double y)
        {
            // Vertical wins only when |y| exceeds |x|. Equal deltas such as x=5, y=5 set the
            // horizontal latch.
            if (!_isMovingHorizontally && Math.Abs(y) > Math.Abs(x))
            {
                OnMovingVertically?.Invoke(this, EventArgs.Empty);
                return;
            }

            _isMovingHorizontally = true;
        }

        public void OnUp()
        {
            // Clearing the latch lets the next gesture detect vertical movement again.
            _isMovingHorizontally = false;
            OnRelease?.Invoke(this, EventArgs.Empty);
        }
    }
}
