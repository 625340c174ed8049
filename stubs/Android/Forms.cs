// Stand-in for Xamarin.Forms.Platform.Android and Xamarin.Forms.Maps.Android (not here): Forms.Init
// installs the platform services Xamarin.Forms needs (the main-thread loop, timers, the animation
// ticker, sizes, system styles) and registers the app's Dependency, ExportRenderer and ExportEffect
// attributes; the activity hands the Application its lifecycle. Renderers are the bases the head
// derives from; nothing is drawn.
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Android.OS;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Maps;
using Xamarin.Forms.Platform.Android;

[assembly: Dependency(typeof(SystemResourcesProvider))]

namespace Xamarin.Forms
{
    public static class Forms
    {
        public static Context Context { get; private set; }

        public static void Init(Context activity, Bundle bundle)
        {
            Context = activity;
            Device.PlatformServices = new AndroidPlatformServices();
            Device.Info = new AndroidDeviceInfo();
            // The idiom is always Phone here, while Xamarin.Forms picks Tablet on devices whose
            // smallest screen width is 600 dp or more.
            Device.SetIdiom(TargetIdiom.Phone);
            Registrar.RegisterAll(new[] { typeof(ExportRendererAttribute) });
        }
    }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : HandlerAttribute
    {
        public ExportRendererAttribute(Type handler, Type target) : base(handler, target)
        {
        }
    }
}

namespace Xamarin
{
    public static class FormsMaps
    {
        /// <summary>
        /// This does nothing in this stub, while Xamarin.Forms.Maps initializes the Google Maps
        /// services with the activity here.
        /// </summary>
        public static void Init(Activity activity, Bundle bundle)
        {
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    /// <summary>The screen of global::Android.Content.Res.Resources.System, in pixels and in dp.</summary>
    sealed class AndroidDeviceInfo : DeviceInfo
    {
        static global::Android.Util.DisplayMetrics Metrics => global::Android.Content.Res.Resources.System.DisplayMetrics;

        public override Size PixelScreenSize => new Size(Metrics.WidthPixels, Metrics.HeightPixels);

        public override Size ScaledScreenSize => new Size(Metrics.WidthPixels / Metrics.Density, Metrics.HeightPixels / Metrics.Density);

        public override double ScalingFactor => Metrics.Density;
    }

    sealed class AndroidPlatformServices : IPlatformServices
    {
        static Looper Main => Looper.MainLooper;

        public bool IsInvokeRequired => !Main.IsCurrentThread;

        /// <summary>
        /// This is always Light, while Xamarin.Forms reads the night-mode flag of the current
        /// configuration and can report Dark.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public string RuntimePlatform => Device.Android;

        public void BeginInvokeOnMainThread(Action action) => Main.Post(action);

        public Ticker CreateTicker() => new LooperTicker();

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input))).ToLowerInvariant();

        /// <summary>Android's sizes in dp.</summary>
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => size switch
        {
            NamedSize.Micro => 10,
            NamedSize.Small => 14,
            NamedSize.Medium => 18,
            NamedSize.Large => 22,
            NamedSize.Body => 16,
            NamedSize.Header => 96,
            NamedSize.Title => 24,
            NamedSize.Subtitle => 16,
            NamedSize.Caption => 12,
            _ => 14
        };

        public Color GetNamedColor(string name) => Color.Default;

        public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) =>
            await new HttpClient().GetStreamAsync(uri, cancellationToken);

        /// <summary>
        /// This always throws in this stub, while Xamarin.Forms returns the application's isolated
        /// storage.
        /// </summary>
        public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException("No isolated storage on this device.");

        /// <summary>
        /// This only writes the address to the console, while Xamarin.Forms starts an Android view
        /// intent that opens the address in another app.
        /// </summary>
        public void OpenUriAction(Uri uri) => Console.WriteLine("[open] " + uri);

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ => Main.Post(() =>
            {
                if (callback())
                    timer.Change(interval, Timeout.InfiniteTimeSpan);
                else
                    timer.Dispose();
            }), null, interval, Timeout.InfiniteTimeSpan);
        }

        public void QuitApplication() => Environment.Exit(0);

        /// <summary>There is no native view to measure: a line of text is taken as 8 dp a character, 20 dp high.</summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
        {
            var text = view.GetType().GetProperty("Text")?.GetValue(view) as string ?? "";
            return new SizeRequest(new Size(Math.Min(text.Length * 8, widthConstraint), 20));
        }

        sealed class LooperTicker : Ticker
        {
            Timer mTimer;

            protected override void EnableTimer() => mTimer = new Timer(_ => Main.Post(() => SendSignals(-1)), null, 16, 16);

            protected override void DisableTimer()
            {
                mTimer?.Dispose();
                mTimer = null;
            }
        }
    }

    /// <summary>The system text styles Device.Styles names.</summary>
    public sealed class SystemResourcesProvider : ISystemResourcesProvider
    {
        /// <summary>
        /// Each style is an empty Label style with no setters, while Xamarin.Forms fills these
        /// styles with text sizes and colors from the Android theme.
        /// </summary>
        public IResourceDictionary GetSystemResources()
        {
            var resources = new ResourceDictionary();
            foreach (var key in new[] { Device.Styles.TitleStyleKey, Device.Styles.SubtitleStyleKey, Device.Styles.BodyStyleKey,
                Device.Styles.ListItemTextStyleKey, Device.Styles.ListItemDetailTextStyleKey, Device.Styles.CaptionStyleKey })
                resources[key] = new Style(typeof(Label));
            return resources;
        }
    }

    /// <summary>Hands the loaded Application its start, sleep and resume as the activity goes through them.</summary>
    public class FormsAppCompatActivity : Activity
    {
        Application mApplication;
        bool mStarted;
        bool mPaused;

        protected FormsAppCompatActivity()
        {
        }

        protected void LoadApplication(Application application)
        {
            Xamarin.Forms.Application.SetCurrentApplication(application);
            mApplication = application;
        }

        protected override void OnStart()
        {
            base.OnStart();
            if (mApplication != null && !mStarted)
                mApplication.SendStart();
            mStarted = true;
        }

        protected override void OnResume()
        {
            base.OnResume();
            if (mPaused)
                mApplication?.SendResume();
            mPaused = false;
        }

        protected override void OnPause()
        {
            mApplication?.SendSleep();
            mPaused = true;
            base.OnPause();
        }
    }

    public abstract class PlatformEffect : PlatformEffect<global::Android.Views.ViewGroup, global::Android.Views.View>
    {
    }

    public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
    {
        public ElementChangedEventArgs(TElement oldElement, TElement newElement)
        {
            OldElement = oldElement;
            NewElement = newElement;
        }

        public TElement OldElement { get; }

        public TElement NewElement { get; }
    }

    public abstract class VisualElementRenderer<TElement> : global::Android.Views.ViewGroup where TElement : VisualElement
    {
        protected VisualElementRenderer(Context context) : base(context)
        {
        }

        public TElement Element { get; private set; }

        public void SetElement(TElement element)
        {
            var old = Element;
            if (old != null)
                old.PropertyChanged -= OnElementPropertyChanged;
            Element = element;
            if (element != null)
                element.PropertyChanged += OnElementPropertyChanged;
            OnElementChanged(new ElementChangedEventArgs<TElement>(old, element));
        }

        protected virtual void OnElementChanged(ElementChangedEventArgs<TElement> e)
        {
        }

        protected virtual void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }
    }

    public abstract class ViewRenderer<TView, TNativeView> : VisualElementRenderer<TView>
        where TView : View where TNativeView : global::Android.Views.View
    {
        protected ViewRenderer(Context context) : base(context)
        {
        }

        public TNativeView Control { get; private set; }

        /// <summary>
        /// This only stores the control, while Xamarin.Forms also adds the native control as a
        /// child of the renderer's view group.
        /// </summary>
        protected void SetNativeControl(TNativeView control) => Control = control;
    }

    public class WebViewRenderer : ViewRenderer<WebView, global::Android.Webkit.WebView>
    {
        public WebViewRenderer(Context context) : base(context)
        {
        }

        /// <summary>The native web view is made with the first element.</summary>
        protected override void OnElementChanged(ElementChangedEventArgs<WebView> e)
        {
            if (Control == null && e.NewElement != null)
                SetNativeControl(new global::Android.Webkit.WebView(Context));
        }
    }

    public static class ColorExtensions
    {
        public static global::Android.Graphics.Color ToAndroid(this Color self) =>
            new global::Android.Graphics.Color((int)(self.A * 255) << 24 | (int)(self.R * 255) << 16 | (int)(self.G * 255) << 8 | (int)(self.B * 255));
    }

    public static class ContextExtensions
    {
        public static float ToPixels(this Context self, double dp) => (float)(dp * self.Resources.DisplayMetrics.Density);
    }

    public static class ViewExtensions
    {
        public static void RemoveFromParent(this global::Android.Views.View view) => view.Parent?.RemoveView(view);
    }
}

namespace Xamarin.Forms.Maps.Android
{
    /// <summary>
    /// No map is drawn on this device, so no GoogleMap is ever ready; each pin has a plain marker,
    /// made when it is first asked for.
    /// </summary>
    public class MapRenderer : ViewRenderer<Map, MapView>
    {
        protected GoogleMap NativeMap;
        readonly System.Runtime.CompilerServices.ConditionalWeakTable<Pin, Marker> mMarkers = new System.Runtime.CompilerServices.ConditionalWeakTable<Pin, Marker>();

        public MapRenderer(Context context) : base(context)
        {
        }

        protected virtual void OnMapReady(GoogleMap map) => NativeMap = map;

        protected virtual MarkerOptions CreateMarker(Pin pin) => new MarkerOptions();

        protected internal Marker GetMarkerForPin(Pin pin) =>
            pin == null ? null : mMarkers.GetValue(pin, p => new Marker { Position = new LatLng(p.Position.Latitude, p.Position.Longitude) });
    }
}
