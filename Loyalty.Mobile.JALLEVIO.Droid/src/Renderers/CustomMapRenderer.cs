/*
 * Draws a CustomXamarinMap on Google Maps with custom pin icons and a custom info window whose
 * show-route row can be tapped. CreateMarker gives pins a favorite or default icon.
 * GetInfoContents inflates and fills the info window for the tapped marker and remembers that
 * marker and view. Because the map shows the info window as a drawn image, DispatchTouchEvent
 * hit-tests each touch against the remembered view's show-route area and raises the pin's
 * show-route event on release. Requests from shared code to open an info window wait until a
 * layout pass reports no change.
 */
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Android.Graphics;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Java.Lang;
using Loyalty.Mobile.Views;
using Loyalty.Mobile.Views.Args;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms.Maps;
using Xamarin.Forms.Maps.Android;
using Xamarin.Forms.Platform.Android;
using Loyalty.Mobile.Resources;
using Android.Content;

[assembly: Xamarin.Forms.ExportRenderer(typeof(Loyalty.Mobile.Views.CustomXamarinMap), typeof(Loyalty.Mobile.JALLEVIO.Droid.Renderers.CustomMapRenderer))]
namespace Loyalty.Mobile.JALLEVIO.Droid.Renderers
{
    public class CustomMapRenderer : MapRenderer, GoogleMap.IInfoWindowAdapter
    {
        /// <summary>
        /// Height in dp of the default pin image; it is used to place the info window above the
        /// marker when hit-testing.
        /// </summary>
        private float _defaultMarkerPicHeight = 59;
        private bool _disposed;
        /// <summary>
        /// Marker and info view from the latest GetInfoContents call; DispatchTouchEvent relies on
        /// them.
        /// </summary>
        private Marker _lastTouchedMarker;
        private View _lastTouchedInfoView;
        private Typeface _boldTypeFace;
        private Typeface _regularTypeFace;
        /// <summary>
        /// Completed by OnLayout; open requests await it before looking up markers.
        /// </summary>
        private TaskCompletionSource<bool> _layoutCompletedTaskSource;
        /// <summary>
        /// Set in CreateMarker from the decoded pin bitmap, in dp.
        /// </summary>
        private float _favoriteMarkerPicHeight;
        private CustomXamarinMap _customXamarinMap;

        public CustomMapRenderer(Context context) : base(context)
        {
            // Fonts are loaded once here and applied to the info window text in GetInfoContents.
            _boldTypeFace = Typeface.CreateFromAsset(Context.Assets, "MainFont-Bold.ttf");
            _regularTypeFace = Typeface.CreateFromAsset(Context.Assets, "MainFont-Regular.ttf");
            _layoutCompletedTaskSource = new TaskCompletionSource<bool>();
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Map> e)
        {
            base.OnElementChanged(e);

            // Unhooks the previous map and drops the remembered marker, so stale views are not
            // hit-tested.
            if (e.OldElement is CustomXamarinMap oldCustomMap)
            {
                oldCustomMap.OnInfoWindowOpenRequest -= CustomXamarinMap_OnInfoWindowOpenRequest;
                _lastTouchedMarker = null;
                _lastTouchedInfoView = null;
            }

            if (e.NewElement is CustomXamarinMap newCustomMap)
            {
                _customXamarinMap = newCustomMap;
                newCustomMap.OnInfoWindowOpenRequest += CustomXamarinMap_OnInfoWindowOpenRequest;
            }
        }

        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            base.OnLayout(changed, l, t, r, b);

            // Only a pass with no size change completes the task; TrySetResult makes later passes
            // harmless.
            if(!changed)
            {
                _layoutCompletedTaskSource.TrySetResult(true);
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Guards against a second Dispose running the cleanup and base disposal twice.
            if (_disposed)
            {
                return;
            }

            _disposed = true;

            if (disposing && _customXamarinMap != null)
            {
                _customXamarinMap.OnInfoWindowOpenRequest -= CustomXamarinMap_OnInfoWindowOpenRequest;
            }

            if (disposing && NativeMap != null)
            {
                _lastTouchedMarker = null;
                _lastTouchedInfoView = null;

                _boldTypeFace = null;
                _regularTypeFace = null;
            }

            base.Dispose(disposing);
        }

        protected override void OnMapReady(GoogleMap map)
        {
            base.OnMapReady(map);

            // Registering this renderer as the adapter makes the map call GetInfoWindow and
            // GetInfoContents for every info window.
            map.SetInfoWindowAdapter(this);
            map.MarkerClick += Map_MarkerClick;
        }

        private void Map_MarkerClick(object sender, GoogleMap.MarkerClickEventArgs e)
        {
            // Marking the click handled stops the map's default response, which would move the
            // camera and open the info window.
            e.Handled = true;
        }

        protected override MarkerOptions CreateMarker(Pin pin)
        {
            MarkerOptions markerOptions = base.CreateMarker(pin);

            // Favorite pins get the favorite icon, and its height in dp is kept for touch
            // hit-testing; for example, a 177 px bitmap at density 3.0 gives 59.
            if (pin is CustomMapPin customPin && customPin.IsFavorite == true)
            {       
                Bitmap image = BitmapFactory.DecodeResource(Resources, Resource.Drawable.icon_map_pin_favorite);
                _favoriteMarkerPicHeight = image.Height / Resources.DisplayMetrics.Density;
                markerOptions.SetIcon(BitmapDescriptorFactory.FromBitmap(image));
            }
            else
            {
                // Every other pin, including plain Pins, gets the default pin icon.
                Bitmap image = BitmapFactory.DecodeResource(Resources, Resource.Drawable.icon_map_pin_default);

                _favoriteMarkerPicHeight = image.Height / Resources.DisplayMetrics.Density;
                var resizedBitmap = Bitmap.CreateScaledBitmap(image, 100, 100, false);
                markerOptions.SetIcon(BitmapDescriptorFactory.FromBitmap(image));
            }

            return markerOptions;
        }

        /// <summary>
        /// Opens the info window of the pin at the requested position, but only after layout has
        /// completed, so the marker can be found.
        /// </summary>
        private async void CustomXamarinMap_OnInfoWindowOpenRequest(object sender, Loyalty.Mobile.Views.Args.InfoWindowOpenRequestArgs e)
        {
            Pin pin = GetCustomPin(e.Position);

            await _layoutCompletedTaskSource.Task;

            Marker marker = GetMarkerForPin(pin);

            // A missing marker ends the request quietly.
            if(marker == null)
            {
                return;
            }

            marker.ShowInfoWindow();
        }

        public View GetInfoContents(Marker marker)
        {
            // Returning null lets the map fall back to its default info contents.
            if (!(Element is CustomXamarinMap customMap))
            {
                return null;
            }

            if (!(Android.App.Application.Context.GetSystemService("layout_inflater") is LayoutInflater inflater))
            {
                return null;
            }

            CustomMapPin customPin = GetCustomPin(marker);

            if (customPin == null)
            {
                return null;
            }

            // There are two layouts: the header variant when the map shows store names, and the
            // other otherwise.
            View view = customMap.IsStoreNameAvailable
                ? inflater.Inflate(Resource.Layout.custom_info_window_with_header, null)
                : inflater.Inflate(Resource.Layout.custom_info_window_without_header, null);

            // header is applicable only with store name
            if (customMap.IsStoreNameAvailable)
            {
                if (view.FindViewById(Resource.Id.infoWindowTitle) is TextView infoTitle)
                {
                    infoTitle.Text = customPin.Label;
                    infoTitle.Typeface = _boldTypeFace;
                }
            }

            // string holder applyable in all cases
            if (view.FindViewById(Resource.Id.infoWindowSubtitle) is TextView infoSubtitle)
            {
                infoSubtitle.Text = customPin.Address;

                // Without a header the address is the main line, so it takes the bold font.
                if(!customMap.IsStoreNameAvailable)
                {
                    infoSubtitle.Typeface = _boldTypeFace;
                }
                else
                {
                    infoSubtitle.Typeface = _regularTypeFace;
                }
            }

            // stopwatch subscription
            if (view.FindViewById(Resource.Id.stopwatchSubscription) is LinearLayout stopwatchSubscription)
            {
                // Pins without a Mode hide the whole stopwatch row.
                if (customPin.Mode == null)
                {
                    stopwatchSubscription.Visibility = ViewStates.Gone;
                }
                else
                {
                    if (view.FindViewById(Resource.Id.stopwatchSubscriptionName) is TextView stopwatchSubscriptionName)
                    {
                        stopwatchSubscriptionName.Text = customPin.Mode.Name;
                        stopwatchSubscriptionName.Typeface = _regularTypeFace;
                    }

                    if (view.FindViewById(Resource.Id.stopwatchSubcriptionValue) is TextView stopwatchSubcriptionValue)
                    {
                        stopwatchSubcriptionValue.Text = customPin.Mode.Value;
                        stopwatchSubcriptionValue.Typeface = _regularTypeFace;
                    }                  
                }
            }

            // show route
            if (view.FindViewById(Resource.Id.showRoute) is TextView openForMap)
            {
                // When routes are unavailable, the show-route text view is removed from its
                // parent.
                if (!_customXamarinMap.IsRouteAvailable)
                {
                    openForMap.RemoveFromParent();
                }
                else
                { 
                    openForMap.Text = AppResources.ShowRoute;
                    openForMap.Typeface = _boldTypeFace;
                }
            }

            // Remembered for DispatchTouchEvent, which hit-tests touches against this view while
            // its marker's window is open.
            _lastTouchedMarker = marker;
            _lastTouchedInfoView = view;

            return view;
        }

        public View GetInfoWindow(Marker marker)
        {
            // Null keeps the map's default window frame and makes the map ask GetInfoContents for
            // the contents.
            return null;
        }

        private CustomMapPin GetCustomPin(Marker annotation)
        {
            Xamarin.Forms.Maps.Position position = new Xamarin.Forms.Maps.Position(annotation.Position.Latitude, annotation.Position.Longitude);

            return GetCustomPin(position);
        }

        private CustomMapPin GetCustomPin(Xamarin.Forms.Maps.Position position)
        {
            // Matches by exact Position equality; the first match wins, and a pin that is not a
            // CustomMapPin yields null.
            CustomMapPin customPin = Element.Pins.FirstOrDefault(x => x.Position == position) as CustomMapPin;

            return customPin != null
            ? customPin
            : null;
        }

        public override bool DispatchTouchEvent(MotionEvent e)
        {
            // Touches are checked only while the remembered marker's info window is open.
            if (_lastTouchedMarker != null && _lastTouchedMarker.IsInfoWindowShown == true)
            {
                CustomMapPin customPin = GetCustomPin(_lastTouchedMarker);

                // The marker image height used to offset the window depends on whether the pin is
                // a favorite.
                if (IsShowRouteTouched(e, customPin?.IsFavorite == true ? _favoriteMarkerPicHeight : _defaultMarkerPicHeight) == true)
                {
                    // Every touch phase inside the area is consumed so the map does not react, but
                    // the route event fires only on release.
                    if (e.Action.Equals(MotionEventActions.Up) && customPin != null)
                    {
                        customPin.RaiseOnShowRouteRequestedEvent();
                    }

                    return true;
                }
            }

            return base.DispatchTouchEvent(e);
        }

        private int ConvertDpToPx(float dp)
        {
            // Adds 0.5 to round; for example, 59 dp at density 2.0 gives 118 px.
            return (int)(dp * Resources.DisplayMetrics.Density + 0.5f);
        }

        private bool IsShowRouteTouched(MotionEvent e, float height)
        {
            // Without a showRouteParent view in the remembered layout there is nothing to hit, so
            // the touch passes on.
            if(_lastTouchedInfoView.FindViewById(Resource.Id.showRouteParent) is LinearLayout showRouteParent)
            {
                int[] parentViewPosition = new int[2];
                Control.GetLocationOnScreen(parentViewPosition);

                Android.Graphics.Point agLatLng = NativeMap.Projection.ToScreenLocation(_lastTouchedMarker.Position);

                // Turns the screen touch into coordinates inside the info view. It assumes the
                // view is centred over the marker's screen X and that its bottom sits one marker
                // image height above the marker point, shifted by the map's on-screen top.
                // Example: with the marker at (500, 800), the map top at 200, a 400 by 300 view
                // and a 118 px marker, offsetX = RawX - 300 and offsetY = RawY - 582.
                int offsetX = (int)(e.RawX - (agLatLng.X - _lastTouchedInfoView.Width / 2));
                int offsetY = (int)(e.RawY - (agLatLng.Y + parentViewPosition[1] - _lastTouchedInfoView.Height - ConvertDpToPx(height)));

                // The rectangle is built from the row's Left, its Top minus 20, Left plus Width,
                // and Top plus Height plus 20, passed as x, y, width and height, and the offset is
                // tested against it.
                Xamarin.Forms.Rectangle rect = new Xamarin.Forms.Rectangle(showRouteParent.Left, showRouteParent.Top - 20, showRouteParent.Left + showRouteParent.Width, showRouteParent.Top + showRouteParent.Height + 20);

                if (rect.Contains(offsetX, offsetY))
                {
                    return true;
                }
            }

            return false;
        }
    }
}
