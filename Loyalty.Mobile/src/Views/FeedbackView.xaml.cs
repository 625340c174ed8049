/*
 * Runs a feedback page whose four overlay dialogs (reason picker, support call, photo source,
 * store picker) are switched by bindable flags. Each flag's change handler copies its value into
 * IsTonnedBackgroundVisible, which fades a dimming grid in or out behind the dialog. Commands are
 * bound once from AssociatedViewModel and invoked by tap and press handlers. The photo commands
 * receive an attachment-row height that GetPhotoImageHeight measures from a data template on first
 * use and then caches. A one-way binding to the attachment count animates the attachments area
 * open or shut, and Dispose detaches handlers, clears children and removes bindings before calling
 * the base Dispose.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Loyalty.Mobile.ViewModels;
using Loyalty.Mobile.Views.Args;
using Loyalty.Mobile.Views.CustomViews;
using Loyalty.Mobile.Views.Effects;
using Loyalty.Mobile.Views.Extensions;
using Shiny;
using Xamarin.Forms;
using Xamarin.Forms.PancakeView;
using Xamarin.Forms.Xaml;

namespace Loyalty.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FeedbackView : DisposableView
    {
        /// <summary>
        /// Dimming grid shown behind any open dialog; its visibility and opacity are driven only by
        /// IsTonnedBackgroundVisiblePropertyChanged, and its OnPress is detached from
        /// TonedBackgroundVGrid_OnPress in Dispose.
        /// </summary>
        private MotionActionGrid _tonedBackgroundGrid;
        /// <summary>
        /// Dialog containers whose Dispose takes a map from a child's name to an action that
        /// detaches this page's handlers from that child.
        /// </summary>
        private DraggableView _reasonPickerDraggableView;
        private DraggableView _supportCallDraggableView;
        private DraggableView _photoSourceDraggableView;
        private DraggableView _storePickerDraggableView;
        /// <summary>
        /// ScrollY from the previous Scrolled event, so each event can work out how far the page
        /// moved since the last one.
        /// </summary>
        private double _lastScrollViewScrolllY;
        /// <summary>
        /// Null until GetPhotoImageHeight has measured the attachment template; while it is null,
        /// attachment-count changes are ignored and nothing is animated.
        /// </summary>
        private double? _attachedPhotoImageHeight;
        /// <summary>
        /// Set on press and on move, read and cleared on release; the photo command fires only when
        /// a release finds it true.
        /// </summary>
        private bool _isCameraStillPressed;
        private bool _isGalleryStillPressed;

        /// <summary>
        /// Fed from the "TonnedBackgroundColor" dynamic resource in the constructor, so a change to
        /// that resource reaches the page.
        /// </summary>
        public Color DynamicTonnedBackgroundColor
        {
            get => (Color) GetValue(DynamicTonnedBackgroundColorProperty);
            set => SetValue(DynamicTonnedBackgroundColorProperty, value);
        }

        /// <summary>
        /// Mirrors the dialog flag into the toned-background flag, so showing this dialog dims the
        /// page and hiding it removes the dimming.
        /// </summary>
        private static void IsSupportCallDialogVisiblePropertyChanged(BindableObject bindable, object oldValue,
            object newValue)
        {
            // Acts only when the sender is this page type and the new value is a bool; any other
            // combination is ignored.
            if (!(bindable is FeedbackView view) || !(newValue is bool isGrayViewVisible)) return;

            view.SetValue(IsTonnedBackgroundVisibleProperty, isGrayViewVisible);
        }

        public bool IsSupportCallDialogVisible
        {
            get => (bool) GetValue(IsSupportCallDialogVisibleProperty);
            set => SetValue(IsSupportCallDialogVisibleProperty, value);
        }

        private static void IsReasonPickerVisiblePropertyChanged(BindableObject bindable, object oldValue,
            object newValue)
        {
            if (!(bindable is FeedbackView view) || !(newValue is bool isGrayViewVisible)) return;

            view.SetValue(IsTonnedBackgroundVisibleProperty, isGrayViewVisible);
        }

        public bool IsReasonPickerVisible
        {
            get => (bool) GetValue(IsReasonPickerVisibleProperty);
            set => SetValue(IsReasonPickerVisibleProperty, value);
        }

        private static void IsPhotoSourcePickerVisiblePropertyChanged(BindableObject bindable, object oldValue,
            object newValue)
        {
            if (!(bindable is FeedbackView view) || !(newValue is bool isGrayViewVisible)) return;

            view.SetValue(IsTonnedBackgroundVisibleProperty, isGrayViewVisible);
        }

        public bool IsPhotoSourcePickerVisible
        {
            get => (bool) GetValue(IsPhotoSourcePickerVisibleProperty);
            set => SetValue(IsPhotoSourcePickerVisibleProperty, value);
        }

        /// <summary>
        /// Showing makes the grid visible and fades its opacity from 0 to 0.5 over 250 ms; hiding
        /// fades it from 0.5 to 0 over 250 ms.
        /// </summary>
        private static void IsTonnedBackgroundVisiblePropertyChanged(BindableObject bindable, object oldValue,
            object newValue)
        {
            if (!(bindable is FeedbackView view) || !(newValue is bool isGrayViewVisible)) return;

            if
                (isGrayViewVisible)
            {
                // Visibility has to be switched on before the fade-in starts, otherwise the
                // opacity animation would run on a grid that is not drawn.
                view._tonedBackgroundGrid.IsVisible = true;
                view._tonedBackgroundGrid.ShiftOpacityTo(0, 0.5, 1, x => view._tonedBackgroundGrid.Opacity = x, 250);
                
            }
            else
            {
                // IsVisible is cleared only in the completion callback, so the fade-out stays
                // visible and the grid goes away only after it has reached 0.
                view._tonedBackgroundGrid.ShiftOpacityTo(0.5, 0, 1, x => view._tonedBackgroundGrid.Opacity = x, 250,
                    null, () => { view._tonedBackgroundGrid.IsVisible = false; });
            }
        }

        public bool IsTonnedBackgroundVisible
        {
            get => (bool) GetValue(IsTonnedBackgroundVisibleProperty);
            set => SetValue(IsTonnedBackgroundVisibleProperty, value);
        }

        private static void IsStorePickerVisiblePropertyChanged(BindableObject bindable, object oldValue,
            object newValue)
        {
            if (!(bindable is FeedbackView view) || !(newValue is bool isGrayViewVisible)) return;

            view.SetValue(IsTonnedBackgroundVisibleProperty, isGrayViewVisible);
        }

        public bool IsStorePickerVisible
        {
            get => (bool) GetValue(IsStorePickerVisibleProperty);
            set => SetValue(IsStorePickerVisibleProperty, value);
        }

        public ICommand CallSupportCommand
        {
            get => (ICommand) GetValue(CallSupportCommandProperty);
            set => SetValue(CallSupportCommandProperty, value);
        }

        public ICommand CapturePhotoCommand
        {
            get => (ICommand) GetValue(CapturePhotoCommandProperty);
            set => SetValue(CapturePhotoCommandProperty, value);
        }

        public ICommand PickPhotoCommand
        {
            get => (ICommand) GetValue(PickPhotoCommandProperty);
            set => SetValue(PickPhotoCommandProperty, value);
        }

        public ICommand SetReasonCommand
        {
            get => (ICommand) GetValue(SetReasonCommandProperty);
            set => SetValue(SetReasonCommandProperty, value);
        }

        /// <summary>
        /// Driven by the one-way binding to AssociatedViewModel's Attachments.Count that the
        /// constructor sets up.
        /// </summary>
        private static void IsAttachmentsVisiblePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // Until a photo command has triggered GetPhotoImageHeight, no target height is known,
            // so the change is dropped.
            if (!(bindable is FeedbackView view) || view._attachedPhotoImageHeight is null || !(newValue is bool isVisible)) return;
            var animatioLength = 300U;

            // Opening animates HeightRequest from 0 to the measured height over 300 ms and starts
            // the 0-to-1 opacity fade in its completion callback, so space opens before the photo
            // appears.
            if (isVisible)
            {
                view.AttachmentsLayout.IsVisible = true;
                view.AttachmentsLayout.ShiftHeightTo(0, view._attachedPhotoImageHeight.Value,
                        x => view.AttachmentsLayout.HeightRequest = x, animatioLength, Easing.CubicInOut,
                        (d, B) =>
                        {
                            // Animate visibility.
                            view.AttachmentsLayout.ShiftOpacityTo(0, 1, 1,
                                y => view.AttachmentsLayout.Opacity = y, animatioLength, Easing.CubicInOut);
                        });
            }
            else
            {
                // Closing starts a 250 ms fade and a 300 ms height collapse together; IsVisible is
                // cleared when the height animation finishes.
                view.AttachmentsLayout.ShiftOpacityTo(1, 0, 1,
                    x => view.AttachmentsLayout.Opacity = x, 250);

                view.AttachmentsLayout.ShiftHeightTo(view._attachedPhotoImageHeight.Value, 0,
                    x => view.AttachmentsLayout.HeightRequest = x, animatioLength, Easing.CubicInOut,
                    (d, b) => { view.AttachmentsLayout.IsVisible = false; });
            }
        }

        public bool IsAttachmentsVisible
        {
            get => (bool) GetValue(IsAttachmentsVisibleProperty);
            set => SetValue(IsAttachmentsVisibleProperty, value);
        }

        public double WorkAreaHeight
        {
            get => (double) GetValue(WorkAreaHeightProperty);
            set => SetValue(WorkAreaHeightProperty, value);
        }

        public bool IsCameraSupported
        {
            get => (bool) GetValue(IsCameraSupportedProperty);
            set => SetValue(IsCameraSupportedProperty, value);
        }
        

        /// <summary>
        /// Every binding path is rooted at AssociatedViewModel, and all bindings are set up before
        /// InitializeComponent runs.
        /// </summary>
        public FeedbackView()
        {
            LayoutChanged += LocationView_LayoutChanged;

            SetDynamicResource(DynamicTonnedBackgroundColorProperty, "TonnedBackgroundColor");

            // Command bindings.

            SetBinding(CallSupportCommandProperty,
                new Binding($"AssociatedViewModel.{nameof(FeedbackViewModel.CallSupportCommand)}",
                    BindingMode.OneTime));

            // OneTime command bindings take the view-model value and ignore later property-change
            // notifications from the view model.
            SetBinding(CapturePhotoCommandProperty,
                new Binding($"AssociatedViewModel.{nameof(FeedbackViewModel.CapturePhotoCommand)}",
                    BindingMode.OneTime));

            SetBinding(PickPhotoCommandProperty,
                new Binding($"AssociatedViewModel.{nameof(FeedbackViewModel.PickPhotoCommand)}",
                    BindingMode.OneTime));

            SetBinding(SetReasonCommandProperty,
                new Binding($"AssociatedViewModel.{nameof(FeedbackViewModel.SetReasonCommand)}",
                    BindingMode.OneTime));


            // For photo visibility handle.

            SetBinding(IsAttachmentsVisibleProperty,
                new Binding($"AssociatedViewModel.{nameof(FeedbackViewModel.Attachments)}.Count", BindingMode.OneWay));

            // Read once; it decides whether AddPhotoLabel_Tapped opens the camera/gallery picker
            // or goes straight to the gallery.
            SetBinding(IsCameraSupportedProperty,
                new Binding($"AssociatedViewModel.{nameof(FeedbackViewModel.IsCameraSupported)}",
                    BindingMode.OneTime));

            // Initialize component.
            InitializeComponent();
        }

        /// <summary>
        /// A tap on the dimmed area outside a dialog closes every dialog.
        /// </summary>
        private void TonedBackgroundVGrid_OnPress(object sender, EventArgs e) =>
            HideAllDialogs();

        /// <summary>
        /// Each reset runs its change handler, which pushes false into the toned-background flag; a
        /// flag that is already false raises no change.
        /// </summary>
        private void HideAllDialogs()
        {
            SetValue(IsReasonPickerVisibleProperty, false);
            SetValue(IsSupportCallDialogVisibleProperty, false);
            SetValue(IsPhotoSourcePickerVisibleProperty, false);
            SetValue(IsStorePickerVisibleProperty, false);
        }

        /// <summary>
        /// Slides PancakeView with the scroll. At ScrollY &lt;= 0 it rests at the bottom of
        /// DescriptionLabel; otherwise the change since the previous event decides the move.
        /// </summary>
        private void ScrollView_Scrolled(object sender, ScrolledEventArgs e)
        {
            if (!(sender is ScrollView scrollView))
                return;
            

            switch (e.ScrollY)
            {
                // Always top.
                case var _ when e.ScrollY <= 0:
                    PancakeView.TranslationY = DescriptionLabel.Bounds.Bottom;
                    break;
                default:
                {
                    // Positive delta means the content scrolled down. Example: ScrollY 10 then 40
                    // gives delta 30, so a TranslationY of 100 becomes 70.
                    var delta = e.ScrollY - _lastScrollViewScrolllY;
                    var pancakeTranslationY = PancakeView.TranslationY - delta;

                    switch (delta)
                    {
                        // Top.
                        case var _ when delta > 0:
                            // The panel moves up by the delta but stops at 0. Example:
                            // TranslationY 20 minus delta 30 gives -10, which is set to 0.
                            switch (pancakeTranslationY)
                            {
                                case var _ when pancakeTranslationY > 0:
                                    PancakeView.TranslationY = Math.Max(0, pancakeTranslationY);
                                    break;
                                default:
                                    PancakeView.TranslationY = 0;
                                    break;
                            }

                            break;
                        case var _ when delta < 0:
                            switch (e.ScrollY)
                            {
                                // Scrolling back up moves the panel only while ScrollY is above
                                // the label bottom; the Height terms cancel, leaving bottom minus
                                // ScrollY, capped at bottom. Example: bottom 120 at ScrollY 50
                                // gives 70.
                                case var _ when e.ScrollY < DescriptionLabel.Bounds.Bottom &&
                                                pancakeTranslationY > 0:
                                    PancakeView.TranslationY = Math.Min(DescriptionLabel.Bounds.Bottom,
                                        scrollView.Height + DescriptionLabel.Bounds.Bottom - e.ScrollY -
                                        scrollView.Height);
                                    break;
                            }

                            break;
                    }

                    break;
                }
            }

            // Stored on every path, including the reset at the top, so the next delta is measured
            // from this event.
            _lastScrollViewScrolllY = e.ScrollY;
        }

        /// <summary>
        /// The dialog is closed before the command runs; the null check covers a binding that has
        /// not supplied a command.
        /// </summary>
        private void SupportCallDialog_Tapped(object sender, EventArgs e)
        {
            SetValue(IsSupportCallDialogVisibleProperty, false);
            CallSupportCommand?.Execute(null);
        }

        /// <summary>
        /// Without a camera the source picker is skipped and the gallery command gets the
        /// attachment height as its parameter.
        /// </summary>
        private void AddPhotoLabel_Tapped(object sender, EventArgs e)
        {
            if (!IsCameraSupported)
            {
                PickPhotoCommand?.Execute(GetPhotoImageHeight());

                return;
            }

            SetValue(IsPhotoSourcePickerVisibleProperty, true);
        }

        private void ShowCallSupportStackLayout_Tapped(object sender, EventArgs e)
        {
            SetValue(IsSupportCallDialogVisibleProperty, true);
        }

        private void ShowReasonPicker_Tapped(object sender, EventArgs e)
        {
            SetValue(IsReasonPickerVisibleProperty, true);
        }

        /// <summary>
        /// The chosen item from the picker becomes the command parameter once the picker has been
        /// closed.
        /// </summary>
        private void ReasonPickerActionButton_Tapped(object sender, ObjectSelectedEventArgs e)
        {
            SetValue(IsReasonPickerVisibleProperty, false);
            SetReasonCommand?.Execute(e.Selected);
        }

        /// <summary>
        /// On first use, builds content from the "AttachesContentViewTemplate" resource, measures
        /// it at the page Width with unbounded height, caches that height and adds the content to
        /// AttachmentsLayout. After that, it returns the cached value.
        /// </summary>
        private double GetPhotoImageHeight()
        {
            if (_attachedPhotoImageHeight.HasValue)
                return _attachedPhotoImageHeight.Value;

            // If the resource is not a DataTemplate that yields a View, the cache stays null, 0 is
            // returned, and the next call tries again.
            if (Resources["AttachesContentViewTemplate"] is
                DataTemplate template && template.CreateContent() is View content)
            {
                _attachedPhotoImageHeight = content.Measure(Width, double.PositiveInfinity).Request.Height;
                AttachmentsLayout.Children.Add(content);

                // When the template's root is a ScrollView, its layout changes are hooked so that
                // new photos are scrolled into view; Dispose unhooks it.
                if (AttachmentsLayout.Children
                        .FirstOrDefault() is ScrollView scrollView)
                    scrollView.LayoutChanged += AttachementsScrollView_LayoutChanged;
            }

            return _attachedPhotoImageHeight ?? 0;
        }

        /// <summary>
        /// First scrolls the page so the attachments are in view, then scrolls the strip to its
        /// right end. Example: ContentSize.Width 900 and Width 360 give 540; a narrower content
        /// gives 0.
        /// </summary>
        private void AttachementsScrollView_LayoutChanged(object sender, EventArgs e)
        {
            ScrollToPhotoVerticaly();

            if (!(sender is ScrollView scrollView))
                return;

            scrollView.ScrollToAsync(Math.Max(0, scrollView.ContentSize.Width - scrollView.Width), 0,
                true);
        }

        private void PointTheStoreLabel_Tapped(object sender, EventArgs e)
        {
            SetValue(IsStorePickerVisibleProperty, true);
        }

        /// <summary>
        /// A press shrinks the tile to 0.9 over 250 ms and arms the flag that the release handler
        /// checks.
        /// </summary>
        private void CameraStackLayout_OnPress(object sender, EventArgs e)
        {
            if (!(sender is MotionActionStackLayout stackLayout))
                return;

            _isCameraStillPressed = true;

            stackLayout.ScaleTo(0.9, 250, Easing.CubicInOut);
        }

        private void CameraStackLayout_OnMoving(object sender, EventArgs e)
        {
            _isCameraStillPressed = true;
        }

        /// <summary>
        /// The release restores the scale, closes the source picker and runs the capture command
        /// with the attachment height if the flag is still armed.
        /// </summary>
        private void CameraStackLayout_OnRelease(object sender, EventArgs e)
        {
            if (!(sender is MotionActionStackLayout stackLayout))
                return;

            stackLayout.ScaleTo(1, 250, Easing.CubicInOut);

            if (_isCameraStillPressed)
            {
                SetValue(IsPhotoSourcePickerVisibleProperty, false);
                CapturePhotoCommand?.Execute(GetPhotoImageHeight());
            }

            // Disarmed after every release, so a later release with no press does not run the
            // command.
            _isCameraStillPressed = false;
        }

        /// <summary>
        /// Same press and release pattern as the camera tile, but the release runs the gallery
        /// command.
        /// </summary>
        private void GalleryStackLayout_OnPress(object sender, EventArgs e)
        {
            if (!(sender is MotionActionStackLayout stackLayout))
                return;

            _isGalleryStillPressed = true;

            stackLayout.ScaleTo(0.9, 250, Easing.CubicInOut);
        }

        private void GalleryStackLayout_OnMoving(object sender, EventArgs e)
        {
            _isGalleryStillPressed = true;
        }

        private void GalleryStackLayout_OnRelease(object sender, EventArgs e)
        {
            if (!(sender is MotionActionStackLayout stackLayout))
                return;

            stackLayout.ScaleTo(1, 250, Easing.CubicInOut);

            if (_isGalleryStillPressed)
            {
                SetValue(IsPhotoSourcePickerVisibleProperty, false);
                PickPhotoCommand?.Execute(GetPhotoImageHeight());
            }

            _isGalleryStillPressed = false;
        }

        /// <summary>
        /// Adds the view's X/Y to those of each ancestor up to, but not including, parent. The walk
        /// also stops at an ancestor that is not a View. Example: Y 40 inside a child at Y 300 of
        /// MainScrollView gives 340.
        /// </summary>
        private (double X, double Y) GetCoordRelToParent(View view, View parent)
        {
            var currentX = view.X;
            var currentY = view.Y;

            if (view.Parent is View viewParent && viewParent != parent)
            {
                var coords = GetCoordRelToParent(viewParent, parent);
                currentX += coords.X;
                currentY += coords.Y;
            }

            return (currentX, currentY);
        }

        /// <summary>
        /// Scrolls so the bottom of AttachmentsLayout lines up with the bottom of the viewport.
        /// Example: Y 340 plus height 200 minus viewport 500 gives 40; negative results become 0.
        /// </summary>
        private void ScrollToPhotoVerticaly()
        {
            var photoCoord = GetCoordRelToParent(AttachmentsLayout, MainScrollView);

            MainScrollView.ScrollToAsync(0,
                Math.Max(
                    0, photoCoord.Y
                    + AttachmentsLayout.Height -
                    MainScrollView.Height
                ), true);
        }

        private void StorePicker_OnSelected(object sender, EventArgs e)
        {
            SetValue(IsStorePickerVisibleProperty, false);
        }

        /// <summary>
        /// Teardown order: detach handlers inside each dialog by child name, clear the page's own
        /// gesture recognizers and effects, dispose children, remove bindings, then call
        /// base.Dispose last.
        /// </summary>
        public override void Dispose()
        {
            _reasonPickerDraggableView.Dispose(new Dictionary<string, Action<View>>()
            {
                {
                    nameof(ActionButton), x =>
                    {
                        if (!(x is ActionButton actionButton)) return;

                        actionButton.Tapped -= ReasonPickerActionButton_Tapped;
                    }
                }
            });

            _supportCallDraggableView.Dispose(
                new Dictionary<string, Action<View>>()
                {
                    {
                        "SupportCallTappableLabel", x => { x.GestureRecognizers.Clear(); }
                    }
                });

            // The camera and gallery tiles lose their effects and all three motion handlers,
            // matching the handlers their press, move and release events use.
            _photoSourceDraggableView.Dispose(new Dictionary<string, Action<View>>()
            {
                {
                    "CameraPhotoSourceMotionEventStackLayout", x =>
                    {
                        x.Effects.Clear();

                        if (!(x is MotionActionStackLayout motionStackLayout)) return;

                        motionStackLayout.OnPress -= CameraStackLayout_OnPress;
                        motionStackLayout.OnRelease -= CameraStackLayout_OnRelease;
                        motionStackLayout.OnMoving -= CameraStackLayout_OnMoving;
                    }
                },
                {
                    "GalleryPhotoSourceMotionEventStackLayout", x =>
                    {
                        x.Effects.Clear();

                        if (!(x is MotionActionStackLayout motionStackLayout)) return;

                        motionStackLayout.OnPress -= GalleryStackLayout_OnPress;
                        motionStackLayout.OnRelease -= GalleryStackLayout_OnRelease;
                        motionStackLayout.OnMoving -= GalleryStackLayout_OnMoving;
                    }
                }
            });

            _storePickerDraggableView.Dispose(new Dictionary<string, Action<View>>()
            {
                {
                    nameof(StorePicker), x =>
                    {
                        if (!(x is StorePicker storePicker)) return;

                        storePicker.OnSelected -= StorePicker_OnSelected;
                    }
                }
            });

            _tonedBackgroundGrid.RemoveBinding(BackgroundColorProperty);
            _tonedBackgroundGrid.Effects.Clear();
            _tonedBackgroundGrid.OnPress -= TonedBackgroundVGrid_OnPress;
            CallbackStackLayout.GestureRecognizers.Clear();
            ResonPickerFrame.GestureRecognizers.Clear();
            SelectStoreLabel.GestureRecognizers.Clear();
            AddPhotoLabel.GestureRecognizers.Clear();
            SendFeedbackButton.Dispose();

            // Unhooks the scroll-into-view handler that GetPhotoImageHeight attached to the
            // template's ScrollView.
            if (AttachmentsLayout.Children
                    .FirstOrDefault() is ScrollView scrollView)
                scrollView.LayoutChanged -= AttachementsScrollView_LayoutChanged;

            // Works on a copy of the children; a DisposableView child cleans up through its own
            // Dispose, and any other child has its IDisposable behaviors disposed before its
            // behaviors, triggers, gesture recognizers and effects are cleared.
            RootGrid.Children.ToList().ForEach(x =>
            {
                switch (x)
                {
                    case DisposableView disposableView:
                        disposableView.Dispose();
                        break;
                    default:
                        x.Behaviors.ToList().ForEach(c =>
                        {
                            switch (c)
                            {
                                case IDisposable disposable:
                                    disposable.Dispose();
                                    break;
                            }
                        });

                        x.Behaviors.Clear();
                        x.Triggers.Clear();
                        x.GestureRecognizers.Clear();
                        x.Effects.Clear();
                        break;
                }
            });

            // Bindings are removed only after the children have been cleaned up, and the base
            // Dispose runs last.
            RemoveBinding(DynamicTonnedBackgroundColorProperty);
            RemoveBinding(IsSupportCallDialogVisibleProperty);
            RemoveBinding(IsReasonPickerVisibleProperty);
            RemoveBinding(IsPhotoSourcePickerVisibleProperty);
            RemoveBinding(IsTonnedBackgroundVisibleProperty);
            RemoveBinding(IsStorePickerVisibleProperty);
            RemoveBinding(CallSupportCommandProperty);
            RemoveBinding(CapturePhotoCommandProperty);
            RemoveBinding(PickPhotoCommandProperty);
            RemoveBinding(SetReasonCommandProperty);
            RemoveBinding(IsAttachmentsVisibleProperty);
            RemoveBinding(WorkAreaHeightProperty);
            RemoveBinding(IsCameraSupportedProperty);
            
            base.Dispose();
        }
    }
}
