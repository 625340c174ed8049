/*
 * Tweens colours, opacity, height, translation, rotation and plain doubles on a view through
 * Xamarin.Forms' Animate, ticking every 16 ms over the given length. Each helper passes the
 * interpolated value to a caller-supplied setter rather than to a fixed property, so the caller
 * decides what changes. Each helper uses its own animation handle name, and the eased progress x
 * runs from 0 to 1.
 */
using Loyalty.Mobile.Enums;
using Xamarin.Forms;

namespace Loyalty.Mobile.Views.Extensions
{
    public static class ViewAnimationExtensions
    {
        /// <summary>
        /// Interpolates each RGBA channel linearly; for example x = 0.5 between black and white
        /// gives a grey of 0.5 on every channel. The finished callback ignores the final value and
        /// the completion flag.
        /// </summary>
        public static void ShiftColorTo(this VisualElement view, Color sourceColor, Color targetColor,
            System.Action<Color> setter, uint length = 250u, Easing easing = null, System.Action finished = null)
        {
            view.Animate("ShiftColorTo", (x) =>
            {
                var r = sourceColor.R + x * (targetColor.R - sourceColor.R);
                var g = sourceColor.G + x * (targetColor.G - sourceColor.G);
                var b = sourceColor.B + x * (targetColor.B - sourceColor.B);
                var a = sourceColor.A + x * (targetColor.A - sourceColor.A);
                setter.Invoke(Color.FromRgba(r, g, b, a));
            }, 16, length, easing, (a, boo) => { finished?.Invoke(); });
        }

        /// <summary>
        /// Always produces white and varies only alpha: 1 to 0 for ToTransparency, and 0 to 1 for
        /// any other direction.
        /// </summary>
        public static void ShiftTransparencyTo(this VisualElement view, TransparencyDirections direction,
            System.Action<Color> setter, uint length = 250u, Easing easing = null)
        {
            view.Animate("ShiftTransparencyTo", (x) =>
            {
                double opacity;
                if (direction.Equals(TransparencyDirections.ToTransparency))
                {
                     opacity = 1d - x;
                }
                else
                {
                    opacity = x;
                }
                setter.Invoke(Color.FromRgba(1, 1, 1, opacity));
            }, 16, length, easing);
        }

        /// <summary>
        /// Progress is divided by factor, so factor 2 stops halfway; going from 0 to 1 ends at 0.5.
        /// factor must not be zero.
        /// </summary>
        public static void ShiftOpacityTo(this VisualElement view, double sourceOpacity, double targetOpacity,
            double factor, System.Action<double> setter, uint length = 250u, Easing easing = null, System.Action finished = null)
        {
            view.Animate("ShiftOpacityTo", (x) =>
            {
                var opacity = sourceOpacity + x / factor * (targetOpacity - sourceOpacity);
                setter.Invoke(opacity);
            }, 16, length, easing, (a, boo) => { finished?.Invoke(); });
        }

        /// <summary>
        /// Unlike the colour and opacity helpers, finished goes straight to Animate and receives
        /// the final value and the completion flag. For example 40 to 120 at x = 0.5 gives 80.
        /// </summary>
        public static void ShiftHeightTo(this VisualElement view, double sourceHeight, double targetHeight,
            System.Action<double> setter, uint length = 250u, Easing easing = null, System.Action<double, bool> finished = null)
        {
            view.Animate("ShiftHeightTo", (x) =>
            {
                var height = sourceHeight + x * (targetHeight - sourceHeight);
                setter.Invoke(height);
            }, 16, length, easing, finished);
        }

        /// <summary>
        /// Same linear tween as ShiftHeightTo; for example 0 to -100 at x = 0.25 gives -25.
        /// </summary>
        public static void ShiftTranslationTo(this VisualElement view, double sourceTranslation, double targetTranslation,
            System.Action<double> setter, uint length = 250u, Easing easing = null, System.Action<double, bool> finished = null)
        {
            view.Animate("ShiftTranslationTo", (x) =>
            {
                var translation = sourceTranslation + x * (targetTranslation - sourceTranslation);
                setter.Invoke(translation);
            }, 16, length, easing, finished);
        }

        /// <summary>
        /// Same linear tween; for example 0 to 180 degrees at x = 0.5 gives 90.
        /// </summary>
        public static void ShiftRotationTo(this VisualElement view, double sourceRotation, double targetRotation,
            System.Action<double> setter, uint length = 250u, Easing easing = null, System.Action<double, bool> finished = null)
        {
            view.Animate("ShiftRotationTo", (x) =>
            {
                var rotation = sourceRotation + x * (targetRotation - sourceRotation);
                setter.Invoke(rotation);
            }, 16, length, easing, finished);
        }

        /// <summary>
        /// Same scaled tween as ShiftOpacityTo for any double; factor 1 gives a plain tween from
        /// source to target.
        /// </summary>
        public static void AnimateDoubleTo(this VisualElement view, double source, double target, double factor, 
            System.Action<double> setter, uint length = 250u, Easing easing = null, System.Action finished = null)
        {
            view.Animate("AnimateDoubleTo", (x) =>
            {
                var result = source + x / factor * (target - source);
                setter.Invoke(result);
            }, 16, length, easing, (a, boo) => { finished?.Invoke();});
        }

        /// <summary>
        /// Inverts each channel in 0..1 and keeps alpha; for example (0.2, 0.6, 1.0) becomes (0.8,
        /// 0.4, 0.0).
        /// </summary>
        public static Color Complement(this Color color)
        {
            return Color.FromRgba(1 - color.R, 1 - color.G, 1 - color.B, color.A);
        }
    }
}
