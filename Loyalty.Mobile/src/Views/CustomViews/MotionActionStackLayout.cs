/*
 * StackLayout that forwards each touch callback as an event and exposes IsTapped, which is true
 * from down until up.
 */
using System;
using Loyalty.Mobile.Views.Abstract;
using Xamarin.Forms;

namespace Loyalty.Mobile.Views.CustomViews
{
	public class MotionActionStackLayout : StackLayout, IMotionEventAction
	{
        public event EventHandler OnPress;
        public event EventHandler OnRelease;
        public event EventHandler OnMoving;

        public bool IsTapped { get; set; }

        public void OnDown()
        {
            IsTapped = true;
            OnPress?.Invoke(this, EventArgs.Empty);
        }

        public void OnMove(double x, double y)
        {
            // Every move callback raises OnMoving, and IsTapped stays true throughout a drag.
            OnMoving?.Invoke(this, EventArgs.Empty);
        }

        public void OnUp()
        {
            IsTapped = false;
            OnRelease?.Invoke(this, EventArgs.Empty);
        }
    }
}
