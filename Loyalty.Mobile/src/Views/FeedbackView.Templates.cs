/*
 * Gives FeedbackView a set of loader objects and the builder of one attached-photo view. Each
 * loader carries the owning view in root and returns one template or content object from
 * LoadDataTemplate, mostly by calling a builder method on root; the reason and selection-mode
 * loaders both return PricecheckerView's item template and do not read root. The attachment view
 * binds to an item with Source and IsUpdating and reaches DeleteImageCommand on the nearest
 * ancestor whose BindingContext is a FeedbackViewModel, passing the item itself.
 */
using Loyalty.Mobile.ViewModels;
using Loyalty.Mobile.Views.Actions;
using Xamarin.Forms;
using Xamarin.Forms.Shapes;

namespace Loyalty.Mobile.Views
{
    public partial class FeedbackView : DisposableView
    {
        /// <summary>
        /// Base of every loader here; root must be set before LoadDataTemplate for the loaders that
        /// call back into the view.
        /// </summary>
        private abstract class TemplateLoader
        {
            internal FeedbackView root;
            internal object[] parentValues;
            internal abstract object LoadDataTemplate();
        }

        private sealed class ReasonItemTemplateLoader : TemplateLoader
        {
            internal override object LoadDataTemplate() => PricecheckerView.LoadItemTemplate();
        }

        private sealed class AttachesContentViewTemplateLoader : TemplateLoader
        {
            internal override object LoadDataTemplate() => root.CreateAttachmentsView();
        }

        private sealed class ReasonPickerTemplateLoader : TemplateLoader
        {
            internal override object LoadDataTemplate() => root.LoadReasonPickerTemplate();
        }

        private sealed class SupportCallDialogTemplateLoader : TemplateLoader
        {
            internal override object LoadDataTemplate() => root.CreateSupportCallDialog();
        }

        /// <summary>
        /// Unlike the others it calls CreateContent at once, so it returns a built view rather than
        /// a template.
        /// </summary>
        private sealed class IndicatorContentViewTemplateLoader : TemplateLoader
        {
            internal override object LoadDataTemplate() => root.CreateLoadingIndicatorTemplate().CreateContent();
        }

        private sealed class PhotoSourceTemplateLoader : TemplateLoader
        {
            internal override object LoadDataTemplate() => root.CreatePhotoSourcePickerView();
        }

        private sealed class SelectionModeItemTemplateLoader : TemplateLoader
        {
            internal override object LoadDataTemplate() => PricecheckerView.LoadItemTemplate();
        }

        private sealed class StorePickerTemplateLoader : TemplateLoader
        {
            internal override object LoadDataTemplate() => root.CreateStorePickerFlyout();
        }

        /// <summary>
        /// One attached photo: the image, a spinner while it is being updated, and a delete mark
        /// that appears once the update is over.
        /// </summary>
        private object CreateAttachmentView()
        {
            // Fills the rounded frame while keeping its aspect, cropping the overflow; it takes no
            // touches.
            var image = new Image { Aspect = Aspect.AspectFill, InputTransparent = true };
            image.SetBinding(Image.SourceProperty, "Source");

            // Always running, but transparent and hidden until the item starts updating, so
            // nothing shows for an item that never updates.
            var indicator = new ActivityIndicator
            {
                InputTransparent = true,
                IsRunning = true,
                Margin = new Thickness(10),
                Opacity = 0,
                IsVisible = false,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            // Entered when IsUpdating matches True: the spinner is made visible and fades from 0
            // to 1 over a Duration of 250.
            var updatingTrigger = new DataTrigger(typeof(ActivityIndicator)) { Binding = new Binding("IsUpdating"), Value = "True" };
            updatingTrigger.EnterActions.Add(new OpacityAnimation { SourceOpacity = 0, TargetOpacity = 1, Duration = 250 });
            updatingTrigger.EnterActions.Add(new VisibilityAction { SourceVisibility = false, TargetVisibility = true });
            // On leaving, it fades out first and is hidden after a Delay of 250, the same as the
            // fade, so the fade can be seen before it disappears.
            updatingTrigger.ExitActions.Add(new OpacityAnimation { SourceOpacity = 1, TargetOpacity = 0, Duration = 250 });
            updatingTrigger.ExitActions.Add(new VisibilityAction { SourceVisibility = true, TargetVisibility = false, Delay = 250 });
            indicator.Triggers.Add(updatingTrigger);

            // One brush, set from a dynamic resource, fills and outlines the circle, so a theme
            // change recolours it.
            var circleBrush = new SolidColorBrush();
            circleBrush.SetDynamicResource(SolidColorBrush.ColorProperty, "ItemCommonBackgroundColor");
            var circle = new Ellipse { WidthRequest = 30, HeightRequest = 30, Aspect = Stretch.Uniform, Fill = circleBrush, Stroke = circleBrush };
            // A plus image turned 45 degrees draws the cross; on iOS the path includes an Images
            // folder, elsewhere it is the plain file name.
            var cross = new Image
            {
                Rotation = 45,
                WidthRequest = 25,
                HeightRequest = 25,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                Source = Device.RuntimePlatform == Device.iOS ? "Images/plus.png" : "plus.png"
            };
            // Hidden and transparent at first, pinned to the top right with a margin of 5.
            var deleteGrid = new Grid
            {
                WidthRequest = 30,
                HeightRequest = 30,
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Start,
                IsVisible = false,
                Opacity = 0,
                Margin = new Thickness(0, 5, 5, 0),
                Children = { circle, cross }
            };
            var deleteTap = new TapGestureRecognizer();
            // The command is found on the nearest ancestor whose BindingContext is a
            // FeedbackViewModel, and the parameter is the attachment item itself, read once.
            deleteTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("DeleteImageCommand",
                source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(FeedbackViewModel))));
            deleteTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding(".", BindingMode.OneTime));
            deleteGrid.GestureRecognizers.Add(deleteTap);
            // Entered when IsUpdating matches False, making the mark visible and fading it in; it
            // has no exit actions, so a later update does not hide the mark again.
            var updatedTrigger = new DataTrigger(typeof(Grid)) { Binding = new Binding("IsUpdating"), Value = "False" };
            updatedTrigger.EnterActions.Add(new OpacityAnimation { SourceOpacity = 0, TargetOpacity = 1, Duration = 250 });
            updatedTrigger.EnterActions.Add(new VisibilityAction { SourceVisibility = false, TargetVisibility = true });
            deleteGrid.Triggers.Add(updatedTrigger);

            // Clips the image and overlays to corners of radius 20; grid children later in the
            // list draw on top, so the delete mark lies over the spinner and the image.
            var frame = new Frame
            {
                HasShadow = false,
                Padding = 0,
                Margin = 0,
                BackgroundColor = Color.Transparent,
                CornerRadius = 20,
                IsClippedToBounds = true,
                Content = new Grid { Children = { image, indicator, deleteGrid } }
            };
            // The border colour follows the FrameBorderColor resource.
            frame.SetDynamicResource(Frame.BorderColorProperty, "FrameBorderColor");
            return frame;
        }
    }
}
