/*
 * A custom Android view that paints a rounded rectangle with a fill, a drop shadow and a stroked
 * border. Callers set the appearance properties, then call Apply with a size in device-independent
 * units. Apply converts every measure to pixels and builds a fill drawable and a border drawable
 * over one shared path. It then invalidates the view so OnDraw paints the fill first and the
 * border on top of it. Property changes show only after Apply runs again, and before the first
 * call OnDraw draws only the base view.
 */
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Graphics.Drawables.Shapes;
using Android.Views;
using Xamarin.Forms.Platform.Android;

namespace Loyalty.Mobile.JALLEVIO.Droid.Views
{
    public class ContentFrameView : View
    {
        ShapeDrawable _borderDrawable;
        ShapeDrawable _backgroundDrawable;

        public float CornerRaduis
        {
            get;
            set;
        }

        public Color BackgroundColor
        {
            get;
            set;
        }

        public Color BorderColor
        {
            get;
            set;
        }

        public float BorderWidth
        {
            get;
            set;
        }

        public float ShadowRadius
        {
            get;
            set;
        }

        public float ShadowXOffset
        {
            get;
            set;
        }

        public float ShadowYOffset
        {
            get;
            set;
        }

        public Color ShadowColor
        {
            get;
            set;
        }

        public int ShadowAlpha
        {
            get;
            set;
        }

        public ContentFrameView(Context context) : base(context)
        {
        }

        protected override void OnDraw(Canvas canvas)
        {
            base.OnDraw(canvas);
            _backgroundDrawable?.Draw(canvas);
            _borderDrawable?.Draw(canvas);
        }

        /// <summary>
        /// Width, height and every property measure are converted from dp to pixels. For example,
        /// on a 2x density screen Apply(100, 50) with CornerRaduis 8 gives a 200×100 pixel
        /// rectangle with 16 pixel corners.
        /// </summary>
        public void Apply(float width, float height)
        {
            var w = Android.App.Application.Context.ToPixels(width);
            var h = Android.App.Application.Context.ToPixels(height);
            Path path = new Path();
            RectF rect = new RectF(0, 0, w, h);

            float r = Android.App.Application.Context.ToPixels(CornerRaduis);

            path.AddRoundRect(rect, r, r, Path.Direction.Cw);

            var bPaint = new Paint { AntiAlias = true, Color = BackgroundColor };
            bPaint.SetStyle(Paint.Style.Fill);

            // The shadow is set on the fill paint only, so the border stroke casts no shadow of
            // its own.
            bPaint.SetShadowLayer(Android.App.Application.Context.ToPixels(ShadowRadius),Android.App.Application.Context.ToPixels(ShadowXOffset),Android.App.Application.Context.ToPixels(ShadowYOffset),ShadowColor);
            
            _backgroundDrawable = new ShapeDrawable(new PathShape(path, w, h));
            _backgroundDrawable.Paint.Set(bPaint);
            // Bounds are truncated to whole pixels, so a width of 200.5 pixels gives bounds that
            // end at 200.
            _backgroundDrawable.SetBounds(0, 0, (int)w, (int)h);

            var borderPaint = new Paint { AntiAlias = true, StrokeWidth = Android.App.Application.Context.ToPixels(BorderWidth), Color = BorderColor };
            borderPaint.SetStyle(Paint.Style.Stroke);

            _borderDrawable = new ShapeDrawable(new PathShape(path, w, h));
            _borderDrawable.Paint.Set(borderPaint);
            _borderDrawable.SetBounds(0, 0, (int)w, (int)h);

            this.Invalidate();
        }
    }
}
