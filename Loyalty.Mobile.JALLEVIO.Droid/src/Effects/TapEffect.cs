/*
 * Forwards raw touch events from an element's native view to the element's IMotionEventAction
 * handlers as down, move and up callbacks. OnAttached hooks the Touch event of the native control
 * or, if there is none, of its container, and caches the screen density. Control_Touch keeps the
 * last pointer position in fields, so each move reports the distance since the previous event,
 * converted to dp. OnDetached removes the handler from the same view.
 */
using Android.Util;
using Android.Views;
using Loyalty.Mobile.Views.Abstract;
using Xamarin.Forms.Platform.Android;

[assembly: Xamarin.Forms.ResolutionGroupName("Valvonix")]
[assembly: Xamarin.Forms.ExportEffect(typeof(Loyalty.Mobile.JALLEVIO.Droid.Effects.TapEffect), nameof(Loyalty.Mobile.JALLEVIO.Droid.Effects.TapEffect))]
namespace Loyalty.Mobile.JALLEVIO.Droid.Effects
{
    public class TapEffect : PlatformEffect
    {
        /// <summary>
        /// True once a drag has moved at least once; reset on Up.
        /// </summary>
        private bool _isStarted;
        private float _startEventX;
        private float _startEventY;
        private double _ratio;

        protected override void OnAttached()
        {
            if (Control != null)
            {
                Control.Touch += Control_Touch;
            }
            else if (Container != null)
            {
                Container.Touch += Control_Touch;
            }

            DisplayMetrics displayMetrics = Android.Content.Res.Resources.System.DisplayMetrics;
            _ratio = displayMetrics.Density;
        }

        private void Control_Touch(object sender, View.TouchEventArgs e)
        {
            // Elements that do not implement IMotionEventAction are ignored.
            if (!(Element is IMotionEventAction motionEventAction))
            {
                return;
            }

            switch (e.Event.Action)
            {
                case MotionEventActions.Down:
                    {
                        _startEventX = e.Event.GetX();
                        _startEventY = e.Event.RawY;
                        motionEventAction.OnDown();
                        break;
                    }
                case MotionEventActions.Move:
                    {
                        float distanceX = e.Event.RawX - _startEventX;
                        float distanceY = e.Event.RawY - _startEventY;

                        // The first move after a press reports OnDown again instead of a distance;
                        // later moves report OnMove.
                        if (!_isStarted)
                        {
                            motionEventAction.OnDown();
                        }
                        else
                        {
                            // Example: at density 2.0, a 30 px move to the right gives OnMove(15,
                            // 0).
                            motionEventAction.OnMove(distanceX / _ratio, distanceY / _ratio);
                        }

                        _isStarted = true;
                        _startEventX = e.Event.RawX;
                        _startEventY = e.Event.RawY;
                        break;
                    }
                case MotionEventActions.Up:
                    {
                        motionEventAction.OnUp();
                        _isStarted = false;
                        break;
                    }
            }

            // Touches on a container are consumed here, while touches on a native control are left
            // unhandled so the control still reacts to them.
            e.Handled = Control == null;
        }

        protected override void OnDetached()
        {
            if (Control != null)
            {
                Control.Touch -= Control_Touch;
            }
            else if (Container != null)
            {
                Container.Touch -= Control_Touch;
            }
        }
    }
}
