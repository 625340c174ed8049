/*
 * Builds, in code, a bottom sheet where the user picks the camera or the gallery as the source of
 * a feedback photo. PhotoSourcePickerTemplate wraps CreatePhotoSourcePickerView in a DataTemplate,
 * so each use of the template builds a fresh view tree. That tree is a drag-enabled DraggableView
 * whose visibility is two-way bound to IsPhotoSourcePickerVisible on this view, holding a
 * translated title and two tappable source tiles. Each tile sends its press, release and moving
 * events to handlers in this partial class, and gets its icon file through PlatformImage according
 * to the running platform.
 */
using Loyalty.Mobile.Views.CustomViews;
using Loyalty.Mobile.Views.Effects;
using Loyalty.Mobile.Views.Enums;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace Loyalty.Mobile.Views
{
    public partial class FeedbackView : DisposableView
    {

        /// <summary>
        /// The getter creates a new DataTemplate on every read, and the template calls the factory
        /// method each time it creates content.
        /// </summary>
        private DataTemplate PhotoSourcePickerTemplate => new DataTemplate(CreatePhotoSourcePickerView);

        private object CreatePhotoSourcePickerView()
        {
            var draggableView = new DraggableView();
            var closeSignStackLayout = new StackLayout();

            // Attaching a NameScope to the root lets the inner layout be found by the name
            // "CloseSignStackLayout", as an x:Name in XAML would allow; StyleId gets the same name
            // only when nothing has set one yet.
            var nameScope = new NameScope();
            NameScope.SetNameScope(draggableView, nameScope);
            ((INameScope)nameScope).RegisterName("CloseSignStackLayout", closeSignStackLayout);
            if (closeSignStackLayout.StyleId == null)
            {
                closeSignStackLayout.StyleId = "CloseSignStackLayout";
            }

            draggableView.SetValue(DraggableView.IsDragEnabledProperty, true);
            draggableView.SetValue(FlyoutView.SnapTypeProperty, SnapType.Down);
            // The binding source is this view, not the BindingContext, and because it is TwoWay,
            // any change the flyout makes to ShouldBeVisible is written back into
            // IsPhotoSourcePickerVisible.
            draggableView.SetBinding(FlyoutView.ShouldBeVisibleProperty,
                new Binding("IsPhotoSourcePickerVisible", BindingMode.TwoWay, source: this));

            var titleLabel = new Label
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Center
            };
            titleLabel.SetDynamicResource(VisualElement.StyleProperty, "20SpecificColorRegularLabelStyle");
            // The title text comes from a binding returned by Translate for the given key instead
            // of a fixed string.
            titleLabel.SetBinding(Label.TextProperty, Translate("SelectPhotoSourceTitle"));
            closeSignStackLayout.Children.Add(titleLabel);

            var sourcesStackLayout = new StackLayout
            {
                Margin = new Thickness(20d),
                Orientation = StackOrientation.Horizontal
            };

            var cameraStackLayout = new MotionActionStackLayout
            {
                AutomationId = "CameraPhotoSourceMotionEventStackLayout",
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Orientation = StackOrientation.Vertical
            };
            // Each tile keeps separate press, release and moving handlers, and a TapEffect is
            // added alongside them.
            cameraStackLayout.OnPress += CameraStackLayout_OnPress;
            cameraStackLayout.OnRelease += CameraStackLayout_OnRelease;
            cameraStackLayout.OnMoving += CameraStackLayout_OnMoving;
            cameraStackLayout.Effects.Add(new TapEffect());
            // The camera tile passes index 0 and the gallery tile passes 1, with a separate file
            // name per platform.
            cameraStackLayout.Children.Add(CreateSourceImage(0, "camera.png", "Images/camera.png"));
            cameraStackLayout.Children.Add(CreateSourceCaption("CapturePhotoCaption"));
            sourcesStackLayout.Children.Add(cameraStackLayout);

            var galleryStackLayout = new MotionActionStackLayout
            {
                AutomationId = "GalleryPhotoSourceMotionEventStackLayout",
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Orientation = StackOrientation.Vertical
            };
            galleryStackLayout.OnPress += GalleryStackLayout_OnPress;
            galleryStackLayout.OnRelease += GalleryStackLayout_OnRelease;
            galleryStackLayout.OnMoving += GalleryStackLayout_OnMoving;
            galleryStackLayout.Effects.Add(new TapEffect());
            galleryStackLayout.Children.Add(CreateSourceImage(1, "gallery.png", "Images/gallery.png"));
            galleryStackLayout.Children.Add(CreateSourceCaption("PickPhotoCaption"));
            sourcesStackLayout.Children.Add(galleryStackLayout);

            closeSignStackLayout.Children.Add(sourcesStackLayout);
            // The outer layout becomes the draggable view's content only after both tiles are
            // added, and the draggable view itself is returned as the template root.
            draggableView.SetValue(ContentView.ContentProperty, closeSignStackLayout);
            return draggableView;
        }

        /// <summary>
        /// Builds a centered 35 by 35 icon, records the given Grid column on it, and takes its
        /// source from PlatformImage.
        /// </summary>
        private static Image CreateSourceImage(int column, string androidFile, string iosFile)
        {
            var image = new Image
            {
                WidthRequest = 35d,
                HeightRequest = 35d,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                Source = PlatformImage(androidFile, iosFile)
            };
            Grid.SetColumn(image, column);
            return image;
        }

        private static Label CreateSourceCaption(string key)
        {
            var label = new Label
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center
            };
            label.SetDynamicResource(VisualElement.StyleProperty, "16CaptionColorRegularLabelStyle");
            label.SetBinding(Label.TextProperty, Translate(key));
            return label;
        }

        /// <summary>
        /// Uses the implicit string to FileImageSource conversion: Android gets the bare name such
        /// as "camera.png", iOS gets "Images/camera.png", and any other platform gets null, which
        /// leaves the image with no source.
        /// </summary>
        private static FileImageSource PlatformImage(string androidFile, string iosFile)
        {
            switch (Device.RuntimePlatform)
            {
                case Device.Android:
                    return androidFile;
                case Device.iOS:
                    return iosFile;
                default:
                    return null;
            }
        }

    }
}
