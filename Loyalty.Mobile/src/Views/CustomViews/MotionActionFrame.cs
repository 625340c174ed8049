/*
 * Frame that turns the down and up touch callbacks into OnPressed and OnReleased events and
 * ignores movement.
 */
using System;
using Loyalty.Mobile.Views.Abstract;
using Xamarin.Forms;

namespace Loyalty.Mobile.Views.CustomViews
{
	public class MotionActionFrame : Frame, IMotionEventAction
	{
        public event EventHandler OnPressed;
        public event EventHandler OnReleased;
        public void OnDown()
        {
            OnPressed?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Movement raises nothing here, so a drag still ends in OnReleased.
        /// </summary>
        public void OnMove(double x, double y)
        {
        }

        public void OnUp()
        {
            OnReleased?.Invoke(this, EventArgs.Empty);
        }
    }
}
