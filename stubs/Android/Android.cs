// Stand-in for Android (Mono.Android, not here): the Java and Android types the head calls, plainly.
// The app package and its activities run on one main-thread loop (Looper); activities are started
// and kept on a stack as Android does; nothing is drawn.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Java.Lang
{
    public class Object : IDisposable
    {
        public Object()
        {
        }

        public Object(IntPtr handle, JniHandleOwnership transfer)
        {
        }

        public void Dispose()
        {
            Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
        }
    }

    public class Exception : System.Exception
    {
        public Exception()
        {
        }

        public Exception(string message) : base(message)
        {
        }
    }

    public class RuntimeException : Exception
    {
        public RuntimeException()
        {
        }

        public RuntimeException(string message) : base(message)
        {
        }
    }
}

namespace Java.Interop
{
    /// <summary>The Java name a method is called by.</summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class ExportAttribute : Attribute
    {
        public ExportAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }
}

namespace Android
{
    public class Manifest
    {
        public class Permission
        {
            public const string PostNotifications = "android.permission.POST_NOTIFICATIONS";
        }
    }
}

namespace Android.Runtime
{
    public enum JniHandleOwnership
    {
        DoNotTransfer = 0,
        TransferLocalRef = 1,
        TransferGlobalRef = 2
    }

    [AttributeUsage(AttributeTargets.All)]
    public sealed class PreserveAttribute : Attribute
    {
        public bool AllMembers;
    }

    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public sealed class GeneratedEnumAttribute : Attribute
    {
    }

    public static class ResourceIdManager
    {
        /// <summary>The ids in the designer are final here: nothing to update.</summary>
        public static void UpdateIdValues()
        {
        }
    }
}

namespace Android.OS
{
    public enum BuildVersionCodes
    {
        M = 23,
        O = 26,
        Tiramisu = 33
    }

    public static class Build
    {
        public static class VERSION
        {
            /// <summary>The device plays Android 13.</summary>
            public static BuildVersionCodes SdkInt { get; set; } = BuildVersionCodes.Tiramisu;
        }
    }

    public class Bundle : Java.Lang.Object
    {
        internal readonly Dictionary<string, string> Values = new Dictionary<string, string>();

        public string GetString(string key) => Values.TryGetValue(key, out var value) ? value : null;
    }

    public interface IBinder
    {
    }

    public static class Process
    {
        public static int MyPid() => Environment.ProcessId;

        /// <summary>Ends the app's process: the device program ends with it.</summary>
        public static void KillProcess(int pid)
        {
            Console.WriteLine("[process killed]");
            // Android's KillProcess ends the process whose id it is given; this stub ignores the
            // pid and always exits the running program with code 0 after printing a line.
            Environment.Exit(0);
        }
    }

    /// <summary>
    /// The main thread's message loop: actions posted to it run one at a time on its thread, which
    /// also carries a SynchronizationContext so awaits come back to it.
    /// </summary>
    public sealed class Looper : SynchronizationContext
    {
        readonly BlockingCollection<Action> mQueue = new BlockingCollection<Action>();
        readonly Thread mThread;
        int mBusy;
        long mLastWork = Environment.TickCount64;

        Looper()
        {
            mThread = new Thread(Loop) { IsBackground = true, Name = "main" };
            mThread.Start();
        }

        public static Looper MainLooper { get; private set; }

        /// <summary>Starts the main thread's loop once.</summary>
        public static Looper PrepareMainLooper() => MainLooper ??= new Looper();

        public bool IsCurrentThread => Thread.CurrentThread == mThread;

        public void Post(Action action)
        {
            Interlocked.Increment(ref mBusy);
            mQueue.Add(action);
        }

        public override void Post(SendOrPostCallback d, object state) => Post(() => d(state));

        /// <summary>Runs the function on the main thread and waits for its result.</summary>
        public T Invoke<T>(Func<T> func)
        {
            if (IsCurrentThread)
                return func();
            var done = new TaskCompletionSourceSlim<T>();
            Post(() => done.Run(func));
            return done.Wait();
        }

        /// <summary>Waits until the loop has had nothing to do for the quiet time, or at most max.</summary>
        public void WaitIdle(TimeSpan quiet, TimeSpan max)
        {
            var end = Environment.TickCount64 + (long)max.TotalMilliseconds;
            while (Environment.TickCount64 < end &&
                   (Volatile.Read(ref mBusy) > 0 || Environment.TickCount64 - Interlocked.Read(ref mLastWork) < quiet.TotalMilliseconds))
                Thread.Sleep(20);
        }

        void Loop()
        {
            SetSynchronizationContext(this);
            foreach (var action in mQueue.GetConsumingEnumerable())
            {
                try
                {
                    action();
                }
                catch (System.Exception e)
                {
                    Console.WriteLine("[crash] " + e);
                }
                Interlocked.Exchange(ref mLastWork, Environment.TickCount64);
                Interlocked.Decrement(ref mBusy);
            }
        }

        sealed class TaskCompletionSourceSlim<T>
        {
            readonly ManualResetEventSlim mDone = new ManualResetEventSlim();
            T mResult;
            System.Exception mError;

            public void Run(Func<T> func)
            {
                try
                {
                    mResult = func();
                }
                catch (System.Exception e)
                {
                    mError = e;
                }
                mDone.Set();
            }

            public T Wait()
            {
                mDone.Wait();
                if (mError != null)
                    throw new InvalidOperationException(mError.Message, mError);
                return mResult;
            }
        }
    }
}

namespace Android.Util
{
    public class DisplayMetrics : Java.Lang.Object
    {
        public float Density { get; set; }

        public int HeightPixels { get; set; }

        public int WidthPixels { get; set; }
    }
}

namespace Android.Content.PM
{
    public enum Permission
    {
        Denied = -1,
        Granted = 0
    }

    public enum ScreenOrientation
    {
        Unspecified = -1,
        Landscape = 0,
        Portrait = 1
    }

    public enum LaunchMode
    {
        Multiple = 0,
        SingleTop = 1,
        SingleTask = 2,
        SingleInstance = 3
    }

    [Flags]
    public enum ConfigChanges
    {
        Orientation = 128,
        UiMode = 512,
        ScreenSize = 1024
    }

    public class PackageInfo : Java.Lang.Object
    {
        public string VersionName { get; set; }

        public int VersionCode { get; set; }
    }

    /// <summary>Answers from the app's AndroidManifest.xml, which ships beside the program.</summary>
    public class PackageManager : Java.Lang.Object
    {
        static readonly XNamespace Ns = "http://schemas.android.com/apk/res/android";

        internal static XElement Manifest { get; } = XDocument.Load(Path.Combine(AppContext.BaseDirectory, "AndroidManifest.xml")).Root;

        /// <summary>
        /// Both arguments are ignored: any package name gets the version from the manifest beside
        /// the program, where Android throws NameNotFoundException for a package that is not
        /// installed.
        /// </summary>
        public virtual PackageInfo GetPackageInfo(string packageName, int flags) => new PackageInfo
        {
            VersionName = (string)Manifest.Attribute(Ns + "versionName"),
            VersionCode = (int)Manifest.Attribute(Ns + "versionCode")
        };
    }
}

namespace Android.Content.Res
{
    public class Configuration : Java.Lang.Object
    {
        /// <summary>
        /// Empty here; on Android this resets the configuration's fields to their defaults.
        /// </summary>
        public void SetToDefaults()
        {
        }
    }

    public class AssetManager : Java.Lang.Object
    {
    }

    /// <summary>
    /// The app's resources: ids come from its Resource designer class, string values from
    /// res/values/strings.xml beside the program.
    /// </summary>
    public class Resources : Java.Lang.Object
    {
        /// <summary>The screen of the device played here: 1080 x 1920 pixels at density 3.</summary>
        public static Resources System { get; set; } = new Resources();

        public DisplayMetrics DisplayMetrics { get; set; } = new DisplayMetrics { Density = 3, WidthPixels = 1080, HeightPixels = 1920 };

        static Type Designer(string type)
        {
            var app = Application.Context.GetType();
            return app.Assembly.GetType(app.Namespace + ".Resource+" + char.ToUpperInvariant(type[0]) + type.Substring(1));
        }

        internal static string NameOf(string type, int id) =>
            Designer(type)?.GetFields().FirstOrDefault(f => f.IsLiteral && (int)f.GetRawConstantValue() == id)?.Name;

        /// <summary>The id of the named resource, 0 when there is none.</summary>
        public virtual int GetIdentifier(string name, string defType, string defPackage) =>
            Designer(defType)?.GetField(name) is FieldInfo field ? (int)field.GetRawConstantValue() : 0;

        public virtual string GetText(int id)
        {
            var name = NameOf("string", id) ?? throw new NotFoundException();
            var strings = XDocument.Load(global::System.IO.Path.Combine(AppContext.BaseDirectory, "res", "values", "strings.xml"));
            return strings.Root.Elements("string").First(e => (string)e.Attribute("name") == name).Value;
        }

        /// <summary>
        /// Does nothing here, while Android applies the given configuration and metrics to the
        /// resources.
        /// </summary>
        public virtual void UpdateConfiguration(Configuration config, DisplayMetrics metrics)
        {
        }

        public class NotFoundException : Java.Lang.RuntimeException
        {
        }
    }
}

namespace Android.Content
{
    [Flags]
    public enum ActivityFlags
    {
        ClearTop = 67108864,
        NewTask = 268435456,
        SingleTop = 536870912
    }

    public class Context : Java.Lang.Object
    {
        public const string InputMethodService = "input_method";

        public Context()
        {
        }

        protected Context(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer)
        {
        }

        public virtual AssetManager Assets { get; } = new AssetManager();

        public virtual string PackageName => (string)PackageManager.Manifest.Attribute("package");

        public virtual PackageManager PackageManager { get; } = new PackageManager();

        public virtual Resources Resources => Resources.System;

        public virtual ContentResolver ContentResolver { get; } = new ContentResolver();

        public virtual Java.Lang.Object GetSystemService(string name) =>
            name == InputMethodService ? new Android.Views.InputMethods.InputMethodManager() : null;

        public virtual void StartActivity(Intent intent) => ActivityStack.Start(intent);

        /// <summary>Permissions are granted on this device.</summary>
        public virtual Permission CheckSelfPermission(string permission) => Permission.Granted;
    }

    public class ContentResolver : Java.Lang.Object
    {
    }

    public class ActivityNotFoundException : Java.Lang.RuntimeException
    {
        public ActivityNotFoundException(string message) : base(message)
        {
        }
    }

    public class Intent : Java.Lang.Object
    {
        public const string ActionView = "android.intent.action.VIEW";

        public Intent()
        {
        }

        public Intent(string action)
        {
            Action = action;
        }

        public Intent(string action, Android.Net.Uri uri) : this(action)
        {
            Data = uri;
        }

        public Intent(Context packageContext, Type type)
        {
            Component = type;
        }

        public string Action { get; set; }

        public Android.Net.Uri Data { get; private set; }

        /// <summary>The activity class the intent names; null for an implicit intent.</summary>
        public Type Component { get; }

        public string Package { get; private set; }

        /// <summary>Null until an extra is put, as on Android.</summary>
        public Bundle Extras { get; private set; }

        public Intent PutExtra(string name, string value)
        {
            (Extras ??= new Bundle()).Values[name] = value;
            return this;
        }

        public string GetStringExtra(string name) => Extras?.GetString(name);

        public Intent SetData(Android.Net.Uri data)
        {
            Data = data;
            return this;
        }

        public Intent SetPackage(string packageName)
        {
            Package = packageName;
            return this;
        }

        /// <summary>
        /// The flags are ignored and not stored, unlike Android, so ClearTop, NewTask and SingleTop
        /// have no effect on how ActivityStack starts the activity.
        /// </summary>
        public Intent SetFlags(ActivityFlags flags) => this;
    }

    public interface ISharedPreferences
    {
        string GetString(string key, string defValue);

        ISharedPreferencesEditor Edit();
    }

    public interface ISharedPreferencesEditor
    {
        ISharedPreferencesEditor PutString(string key, string value);

        void Apply();
    }
}

namespace Android.Net
{
    public class Uri : Java.Lang.Object
    {
        readonly string mText;

        Uri(string text)
        {
            mText = text;
        }

        public static Uri Parse(string uriString) => new Uri(uriString);

        public override string ToString() => mText;
    }
}

namespace Android.Media
{
    public enum RingtoneType
    {
        Ringtone = 1,
        Notification = 2,
        Alarm = 4
    }

    public static class RingtoneManager
    {
        public static Android.Net.Uri GetDefaultUri(RingtoneType type) =>
            Android.Net.Uri.Parse("content://settings/system/" + type.ToString().ToLowerInvariant() + "_sound");
    }
}

namespace Android.Provider
{
    public static class Settings
    {
        public static class Secure
        {
            public const string AndroidId = "android_id";

            /// <summary>This device reports no ANDROID_ID.</summary>
            public static string GetString(ContentResolver resolver, string name) => null;
        }
    }
}

namespace Android.Preferences
{
    public static class PreferenceManager
    {
        /// <summary>The app's shared preferences, kept in a file in its data folder.</summary>
        public static ISharedPreferences GetDefaultSharedPreferences(Context context) => SharedPreferences.Default;

        sealed class SharedPreferences : ISharedPreferences, ISharedPreferencesEditor
        {
            public static readonly SharedPreferences Default = new SharedPreferences();

            readonly string mPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "shared_prefs.txt");
            readonly Dictionary<string, string> mValues = new Dictionary<string, string>();

            SharedPreferences()
            {
                if (File.Exists(mPath))
                    foreach (var line in File.ReadAllLines(mPath))
                        mValues[line.Substring(0, line.IndexOf('='))] = line.Substring(line.IndexOf('=') + 1);
            }

            public string GetString(string key, string defValue) => mValues.TryGetValue(key, out var value) ? value : defValue;

            /// <summary>
            /// Edit returns the preferences themselves, so PutString changes what GetString reads
            /// at once, before Apply; on Android an editor buffers its changes until apply or
            /// commit.
            /// </summary>
            public ISharedPreferencesEditor Edit() => this;

            public ISharedPreferencesEditor PutString(string key, string value)
            {
                mValues[key] = value;
                return this;
            }

            /// <summary>
            /// Writes the whole map as key=value lines synchronously, where Android's apply updates
            /// memory at once and writes its XML file in the background.
            /// </summary>
            public void Apply() => File.WriteAllLines(mPath, mValues.Select(p => p.Key + "=" + p.Value));
        }
    }
}

namespace Android.Widget
{
    public enum ToastLength
    {
        Short = 0,
        Long = 1
    }

    /// <summary>A toast is printed on the device's output.</summary>
    public class Toast : Java.Lang.Object
    {
        public string Text { get; private set; }

        /// <summary>
        /// Context and duration are ignored; Show prints the text instead of displaying it for a
        /// short or long time.
        /// </summary>
        public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast { Text = text };

        public void Show() => Console.WriteLine("[toast] " + Text);
    }
}

namespace Android.Views.InputMethods
{
    public enum HideSoftInputFlags
    {
        None = 0,
        ImplicitOnly = 1,
        NotAlways = 2
    }

    public class InputMethodManager : Java.Lang.Object
    {
        /// <summary>There is no soft keyboard on this device.</summary>
        public bool HideSoftInputFromWindow(IBinder windowToken, HideSoftInputFlags flags) => false;
    }
}

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ApplicationAttribute : Attribute
    {
        public string Label { get; set; }

        public string Icon { get; set; }

        public string Theme { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }

        public string Icon { get; set; }

        public string RoundIcon { get; set; }

        public string Theme { get; set; }

        public bool MainLauncher { get; set; }

        public bool Exported { get; set; }

        public bool NoHistory { get; set; }

        public bool AlwaysRetainTaskState { get; set; }

        public LaunchMode LaunchMode { get; set; }

        public ScreenOrientation ScreenOrientation { get; set; }

        public ConfigChanges ConfigurationChanges { get; set; }
    }

    public class Application : Context
    {
        public Application()
        {
        }

        protected Application(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        /// <summary>The running application, set when the device creates it.</summary>
        public static Context Context { get; internal set; }

        public virtual void OnCreate()
        {
        }
    }

    public class Activity : Context
    {
        public Intent Intent { get; set; }

        public Application Application => (Application)Application.Context;

        public Window Window { get; } = new Window();

        /// <summary>
        /// Always null, whereas Android returns the view that has focus in the window.
        /// </summary>
        public View CurrentFocus => null;

        public ScreenOrientation RequestedOrientation { get; set; }

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        protected virtual void OnStart()
        {
        }

        protected virtual void OnResume()
        {
        }

        protected virtual void OnPause()
        {
        }

        protected virtual void OnNewIntent(Intent intent)
        {
        }

        public virtual void OnConfigurationChanged(Configuration newConfig)
        {
        }

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
        }

        /// <summary>The user grants every permission asked for.</summary>
        public void RequestPermissions(string[] permissions, int requestCode) =>
            ActivityStack.Looper.Post(() => OnRequestPermissionsResult(requestCode, permissions, permissions.Select(p => Permission.Granted).ToArray()));

        internal void Create() => OnCreate(null);

        internal void Start() => OnStart();

        internal void Resume() => OnResume();

        internal void Pause() => OnPause();

        internal void NewIntent(Intent intent) => OnNewIntent(intent);
    }

    /// <summary>
    /// Android's part for the app: creates the application named by [Application], starts the
    /// launcher activity, and keeps the activities started by intents on a stack, running their
    /// lifecycle on the main thread.
    /// </summary>
    public static class ActivityStack
    {
        static readonly List<Activity> Activities = new List<Activity>();

        public static Looper Looper => Looper.MainLooper;

        /// <summary>The activity in front, null before the first starts.</summary>
        public static Activity Top => Activities.LastOrDefault();

        /// <summary>Creates the app of the assembly, calls OnCreate and starts its launcher activity with the extras put.</summary>
        public static void Launch(Assembly app, Func<Intent, Intent> putExtras = null)
        {
            Looper.PrepareMainLooper().Post(() =>
            {
                var types = app.GetTypes();
                var application = (Application)Activator.CreateInstance(types.Single(t => t.IsDefined(typeof(ApplicationAttribute))),
                    BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new object[] { IntPtr.Zero, JniHandleOwnership.DoNotTransfer }, null);
                Application.Context = application;
                application.OnCreate();
                var intent = new Intent(application, types.Single(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true));
                Start(putExtras?.Invoke(intent) ?? intent);
            });
        }

        /// <summary>
        /// Starts the activity the intent names after the current message: a SingleTask activity
        /// already running gets the intent through OnNewIntent; otherwise a new one is created and
        /// the one in front is paused, or finished when it keeps no history.
        /// </summary>
        public static void Start(Intent intent)
        {
            if (intent.Component == null)
            {
                // An implicit intent without a package is never resolved against other apps: the
                // stub prints its data and returns, where Android throws ActivityNotFoundException
                // if nothing can handle it.
                if (intent.Package != null)
                    throw new ActivityNotFoundException("No activity of " + intent.Package + " on this device");
                Console.WriteLine("[open] " + intent.Data);
                return;
            }
            Looper.Post(() =>
            {
                var attribute = intent.Component.GetCustomAttribute<ActivityAttribute>();
                var running = Activities.FirstOrDefault(a => a.GetType() == intent.Component);
                var top = Top;
                if (running != null && attribute?.LaunchMode == LaunchMode.SingleTask)
                {
                    // The activities above are dropped with no lifecycle call, and the kept one
                    // gets OnNewIntent and OnResume but no OnStart, unlike Android, which destroys
                    // the cleared activities and restarts the kept one.
                    Activities.RemoveRange(Activities.IndexOf(running) + 1, Activities.Count - Activities.IndexOf(running) - 1);
                    running.NewIntent(intent);
                    running.Resume();
                    return;
                }
                top?.Pause();
                if (top != null && top.GetType().GetCustomAttribute<ActivityAttribute>()?.NoHistory == true)
                    Activities.Remove(top);
                // Launch modes other than SingleTask are not checked, so a new instance is created
                // even when the same SingleTop activity is on top, where Android would deliver the
                // intent to it through onNewIntent.
                var activity = (Activity)Activator.CreateInstance(intent.Component);
                activity.Intent = intent;
                Activities.Add(activity);
                activity.Create();
                activity.Start();
                activity.Resume();
            });
        }

        /// <summary>The user leaves the app (home button or screen off).</summary>
        public static void Pause() => Looper.Post(() => Top?.Pause());

        /// <summary>The user comes back to the app.</summary>
        public static void Resume() => Looper.Post(() =>
        {
            Top?.Start();
            Top?.Resume();
        });
    }
}
