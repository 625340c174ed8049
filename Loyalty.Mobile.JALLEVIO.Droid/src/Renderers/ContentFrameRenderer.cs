/*
 * Renders ContentFrame as a native ContentFrameView with rounded corners, border and shadow.
 * OnElementChanged builds the native view once and copies the element's appearance properties into
 * it. After that, only width and height changes reach the view, through Control.Apply, which
 * receives the element's new size.
 */
using System.ComponentModel;
using Android.Content;
using Loyalty.Mobile.JALLEVIO.Droid.Views;
using Loyalty.Mobile.Views;
using Xamarin.Forms.Platform.Android;

[assembly: Xamarin.Forms.ExportRenderer(typeof(Loyalty.Mobile.Views.ContentFrame), typeof(Loyalty.Mobile.JALLEVIO.Droid.Renderers.ContentFrameRenderer))]
namespace Loyalty.Mobile.JALLEVIO.Droid.Renderers
{
    internal class ContentFrameRenderer : ViewRenderer<ContentFrame, ContentFrameView>
    {
        public ContentFrameRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<ContentFrame> e)
        {
            base.OnElementChanged(e);

            // The native view is created only once; later element changes reuse it without copying
            // the appearance values again.
            if (Control != null)
                return;

            // Shadow opacity from 0 to 1 becomes an alpha from 0 to 255; for example, 0.5 gives
            // 127 after truncation.
            ContentFrameView contentFrame = new ContentFrameView(Context)
            {
                CornerRaduis = Element.CornerRadius,
                BackgroundColor = Element.CommonBackgroundColor.ToAndroid(),
                BorderColor = Element.BorderColor.ToAndroid(),
                BorderWidth = Element.BorderWidth,
                ShadowRadius = Element.ShadowRadius,
                ShadowXOffset = Element.ShadowX,
                ShadowYOffset = Element.ShadowY,
                ShadowColor = Element.ShadowColor.ToAndroid(),
                ShadowAlpha = (int)(255 * Element.ShadowOpacity)
            };

            SetNativeControl(contentFrame);
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            base.OnElementPropertyChanged(sender, args);

            if (args.PropertyName != Xamarin.Forms.VisualElement.WidthProperty.PropertyName && args.PropertyName != Xamarin.Forms.VisualElement.HeightProperty.PropertyName)
            {
                return;
            }

            ApplyElementProperties();
        }

        private void ApplyElementProperties()
        {
            // Forms reports a negative size before layout, so Apply waits until both dimensions
            // are known.
            if (Element.Width < 0 || Element.Height < 0)
            {
                return;
            }

            Control.Apply((float)Element.Width, (float)Element.Height);
        }
    }
}
