/*
 * Grid that raises OnPress on touch-down and OnRelease on touch-up. A pressed flag makes repeated
 * down callbacks fire OnPress only once.
 */
using System;
using Loyalty.Mobile.Views.Abstract;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Loyalty.Mobile.Views.CustomViews
{
	public class MotionActionGrid : Grid, IMotionEventAction
	{
        private bool _isPressed;
        public event EventHandler OnPress;
        public event EventHandler OnRelease;

        public void OnDown()
        {
            if (_isPressed)
                return;

            OnPress?.Invoke(this, EventArgs.Empty);
            _isPressed = true;
        }

        public void OnMove(double x, double y)
        {
            // Any movement clears the flag, so a later down callback can raise OnPress again.
            _isPressed = false;
        }

        public void OnUp()
        {
            _isPressed = false;
            OnRelease?.Invoke(this, EventArgs.Empty);
        }
    }
}
