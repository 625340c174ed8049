// Stand-in for Android's views, widgets and Google Maps types the head's renderers and effects
// name. Nothing is drawn on this device, so they only hold what is set on them.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;

namespace Android.Views
{
    public enum MotionEventActions
    {
        Down = 0,
        Up = 1,
        Move = 2,
        Cancel = 3
    }

    public enum ViewStates
    {
        Visible = 0,
        Invisible = 4,
        Gone = 8
    }

    [Flags]
    public enum WindowManagerFlags
    {
        KeepScreenOn = 128
    }

    public class MotionEvent : Java.Lang.Object
    {
        public MotionEventActions Action { get; set; }

        public float RawX { get; set; }

        public float RawY { get; set; }

        public float X { get; set; }

        public float Y { get; set; }

        public float GetX() => X;

        public float GetY() => Y;
    }

    public class View : Java.Lang.Object
    {
        public View(Context context)
        {
            Context = context;
        }

        public Context Context { get; }

        public Resources Resources => Context?.Resources ?? Resources.System;

        public int Left { get; set; }

        public int Top { get; set; }

        public int Right { get; set; }

        public int Width { get; set; }

        public int Height { get; set; }

        public int ScrollY { get; set; }

        public ViewStates Visibility { get; set; }

        public ViewGroup Parent { get; internal set; }

        public ViewTreeObserver ViewTreeObserver { get; } = new ViewTreeObserver();

        public IBinder WindowToken => null;

        public event EventHandler<TouchEventArgs> Touch;

        public event EventHandler<ScrollChangeEventArgs> ScrollChange;

        /// <summary>
        /// Always gives null in this stub, unlike Android, which searches this view and its
        /// descendants for the id.
        /// </summary>
        public View FindViewById(int id) => null;

        public void SetOnTouchListener(IOnTouchListener l)
        {
        }

        public virtual void SetBackgroundColor(Color color)
        {
        }

        /// <summary>
        /// Writes only Left and Top, the place within the parent, while Android adds the offsets of
        /// every parent and the window to give screen coordinates.
        /// </summary>
        public void GetLocationOnScreen(int[] location)
        {
            location[0] = Left;
            location[1] = Top;
        }

        public void Invalidate()
        {
        }

        public void ClearFocus()
        {
        }

        protected virtual void OnDraw(Canvas canvas)
        {
        }

        /// <summary>
        /// Always false in this stub, so touch listeners and the Touch event are never reached;
        /// Android hands the event to them and returns whether one handled it.
        /// </summary>
        public virtual bool DispatchTouchEvent(MotionEvent e) => false;

        /// <summary>Places the view, as its parent does in each layout pass; OnLayout is told whether its place changed.</summary>
        public void Layout(int l, int t, int r, int b)
        {
            var changed = l != Left || t != Top || r != Right || b - t != Height;
            (Left, Top, Right, Width, Height) = (l, t, r, r - l, b - t);
            OnLayout(changed, l, t, r, b);
        }

        protected virtual void OnLayout(bool changed, int l, int t, int r, int b)
        {
        }

        public interface IOnTouchListener
        {
            bool OnTouch(View v, MotionEvent e);
        }

        public class TouchEventArgs : EventArgs
        {
            public MotionEvent Event { get; set; }

            public bool Handled { get; set; }
        }

        public class ScrollChangeEventArgs : EventArgs
        {
            public int ScrollX { get; set; }

            public int ScrollY { get; set; }
        }
    }

    public class ViewGroup : View
    {
        public ViewGroup(Context context) : base(context)
        {
        }

        public void RemoveView(View view) => view.Parent = null;
    }

    public class ViewTreeObserver : Java.Lang.Object
    {
        public void AddOnScrollChangedListener(IOnScrollChangedListener listener)
        {
        }

        public void RemoveOnScrollChangedListener(IOnScrollChangedListener listener)
        {
        }

        public interface IOnScrollChangedListener
        {
            void OnScrollChanged();
        }
    }

    public class LayoutInflater : Java.Lang.Object
    {
        /// <summary>
        /// Ignores the resource and returns a new empty group in this stub, unlike Android, which
        /// builds the layout the resource describes.
        /// </summary>
        public View Inflate(int resource, ViewGroup root) => new ViewGroup(root?.Context);
    }

    public class Window : Java.Lang.Object
    {
        public WindowManagerLayoutParams Attributes { get; set; } = new WindowManagerLayoutParams();

        public View DecorView { get; } = new ViewGroup(null);

        public WindowManagerFlags Flags { get; private set; }

        public void AddFlags(WindowManagerFlags flags) => Flags |= flags;

        public void ClearFlags(WindowManagerFlags flags) => Flags &= ~flags;
    }

    public class WindowManagerLayoutParams : Java.Lang.Object
    {
        /// <summary>Negative: the window follows the system brightness.</summary>
        public float ScreenBrightness { get; set; } = -1;

        /// <summary>
        /// Copies only ScreenBrightness and always returns 0, whereas Android copies every set
        /// field and returns a mask of what changed.
        /// </summary>
        public int CopyFrom(WindowManagerLayoutParams o)
        {
            ScreenBrightness = o.ScreenBrightness;
            return 0;
        }
    }
}

namespace Android.Text
{
    [Flags]
    public enum InputTypes
    {
        ClassNumber = 2,
        NumberFlagDecimal = 8192
    }
}

namespace Android.Text.Method
{
    public interface ITransformationMethod
    {
    }

    public class PasswordTransformationMethod : Java.Lang.Object, ITransformationMethod
    {
        public static PasswordTransformationMethod Instance { get; } = new PasswordTransformationMethod();
    }
}

namespace Android.Widget
{
    public class TextView : Android.Views.View
    {
        public TextView(Context context) : base(context)
        {
        }

        public string Text { get; set; }

        public Typeface Typeface { get; set; }

        public Android.Text.InputTypes InputType { get; set; }

        public Android.Text.Method.ITransformationMethod TransformationMethod { get; set; }

        /// <summary>
        /// Gives four fresh drawables in this stub, whereas Android gives null for each side that
        /// has no drawable set.
        /// </summary>
        public Drawable[] GetCompoundDrawables() => new[] { new Drawable(), new Drawable(), new Drawable(), new Drawable() };

        public void SetCompoundDrawablesRelativeWithIntrinsicBounds(int start, int top, int end, int bottom)
        {
        }
    }

    public class EditText : TextView
    {
        public EditText(Context context) : base(context)
        {
        }
    }

    public class LinearLayout : Android.Views.ViewGroup
    {
        public LinearLayout(Context context) : base(context)
        {
        }
    }
}

namespace Android.Webkit
{
    public class WebViewClient : Java.Lang.Object
    {
    }

    public class WebView : Android.Views.ViewGroup
    {
        /// <summary>The objects the app hands the page's scripts, by the name the scripts call each under.</summary>
        internal readonly Dictionary<string, Java.Lang.Object> JavascriptInterfaces = new Dictionary<string, Java.Lang.Object>();

        /// <summary>The scripts the app asked the page to run, in order; nothing runs them.</summary>
        internal readonly List<string> Scripts = new List<string>();

        public WebView(Context context) : base(context)
        {
        }

        public void SetWebViewClient(WebViewClient client)
        {
        }

        public void AddJavascriptInterface(Java.Lang.Object obj, string interfaceName) => JavascriptInterfaces[interfaceName] = obj;

        public void RemoveJavascriptInterface(string name) => JavascriptInterfaces.Remove(name);

        public void EvaluateJavascript(string script, IValueCallback resultCallback) => Scripts.Add(script);
    }

    public interface IValueCallback
    {
    }

    /// <summary>Marks a method of a JavaScript interface object that the page's scripts may call.</summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class JavascriptInterfaceAttribute : Attribute
    {
    }
}

namespace Android.Animation
{
    public class ObjectAnimator : Java.Lang.Object
    {
        Java.Lang.Object mTarget;
        string mProperty;
        int[] mValues;

        public static ObjectAnimator OfInt(Java.Lang.Object target, string propertyName, params int[] values) =>
            new ObjectAnimator { mTarget = target, mProperty = propertyName, mValues = values };

        public ObjectAnimator SetDuration(long duration) => this;

        /// <summary>Nothing is drawn, so the property is set to its last value at once.</summary>
        public void Start() => mTarget.GetType().GetProperty(mProperty)?.SetValue(mTarget, mValues[mValues.Length - 1]);
    }
}

namespace Android.Gms.Maps
{
    public class MapView : Android.Views.ViewGroup
    {
        public MapView(Context context) : base(context)
        {
        }
    }

    public class Projection : Java.Lang.Object
    {
        /// <summary>
        /// Always gives a point at (0, 0) in this stub, unlike Android, which gives the location's
        /// pixel position on the map.
        /// </summary>
        public Point ToScreenLocation(Model.LatLng location) => new Point();
    }

    public class GoogleMap : Java.Lang.Object
    {
        public Projection Projection { get; } = new Projection();

        public event EventHandler<MarkerClickEventArgs> MarkerClick;

        /// <summary>Nothing draws an info window here, so the adapter is not asked for contents.</summary>
        public void SetInfoWindowAdapter(IInfoWindowAdapter adapter)
        {
        }

        public interface IInfoWindowAdapter
        {
            Android.Views.View GetInfoContents(Model.Marker marker);

            Android.Views.View GetInfoWindow(Model.Marker marker);
        }

        public class MarkerClickEventArgs : EventArgs
        {
            public MarkerClickEventArgs(bool handled, Model.Marker marker)
            {
                Handled = handled;
                Marker = marker;
            }

            public bool Handled { get; set; }

            public Model.Marker Marker { get; }
        }
    }
}

namespace Android.Gms.Maps.Model
{
    public class LatLng : Java.Lang.Object
    {
        public LatLng(double lat, double lng)
        {
            Latitude = lat;
            Longitude = lng;
        }

        public double Latitude { get; }

        public double Longitude { get; }
    }

    public class BitmapDescriptor : Java.Lang.Object
    {
    }

    public static class BitmapDescriptorFactory
    {
        public static BitmapDescriptor FromBitmap(Bitmap image) => new BitmapDescriptor();
    }

    public class MarkerOptions : Java.Lang.Object
    {
        public BitmapDescriptor Icon { get; private set; }

        public MarkerOptions SetIcon(BitmapDescriptor icon)
        {
            Icon = icon;
            return this;
        }
    }

    public class Marker : Java.Lang.Object
    {
        public LatLng Position { get; set; }

        public bool IsInfoWindowShown { get; set; }

        public void ShowInfoWindow() => IsInfoWindowShown = true;
    }
}
