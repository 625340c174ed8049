/*
 * Toggles password masking in an EditText when a finger lifts over its end-side drawable, and
 * swaps that drawable between the show and hide icons to match.
 */
using System;
using Android.Text.Method;
using Android.Views;
using Android.Widget;
using Java.Lang;

namespace Loyalty.Mobile.JALLEVIO.Droid.Effects
{
    public class OnDrawableTouchListener : Java.Lang.Object, View.IOnTouchListener
    {
        public bool OnTouch(View v, MotionEvent e)
        {
            if (v is EditText && e.Action == MotionEventActions.Up)
            {
                EditText editText = (EditText)v;

                // Index 2 is the right compound drawable; the touch counts when its raw X falls
                // within that drawable's width of the view's right edge.
                if (e.RawX >= editText.Right - editText.GetCompoundDrawables()[2].Bounds.Width())
                {
                    // A null transformation means the text is shown plainly, so this branch masks
                    // it again.
                    if (editText.TransformationMethod == null)
                    {
                        editText.TransformationMethod = PasswordTransformationMethod.Instance;                     
                        editText.SetCompoundDrawablesRelativeWithIntrinsicBounds(0, 0, Resource.Drawable.ic_showPassword, 0);
                    }
                    else
                    {
                        editText.TransformationMethod = null;
                        editText.SetCompoundDrawablesRelativeWithIntrinsicBounds(0, 0, Resource.Drawable.ic_hidePassword, 0);
                    }
                    
                    return true;
                }
            }

            // Touches that are not consumed fall through, so the EditText still handles them
            // normally.
            return false;
        }
    }
}
