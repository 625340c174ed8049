/*
 * Declares FeedbackView's bindable properties: a background colour, five dialog and picker
 * visibility flags plus an attachments flag, four commands, a work-area height and a
 * camera-support flag. The layout handler runs once. It places PancakeView under DescriptionLabel
 * and sets WorkAreaHeight. It then builds overlays from resource templates and adds them to
 * RootGrid, yielding between each. Later grid children draw on top, so the order of adding sets
 * the stacking: indicator, toned background, reason picker, support call dialog, photo source
 * picker, store picker.
 */
using Loyalty.Mobile.ViewModels;
using Loyalty.Mobile.Views.Actions;
using Loyalty.Mobile.Views.CustomViews;
using Loyalty.Mobile.Views.Effects;
using System;
using System.Windows.Input;
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Loyalty.Mobile.Views
{
    public partial class FeedbackView : DisposableView
    {
        #region Binding properties

        /// <summary>
        /// Source of the one-way binding on the toned background grid, so changing it recolours
        /// that overlay.
        /// </summary>
        public static readonly BindableProperty DynamicTonnedBackgroundColorProperty =
            BindableProperty.Create(nameof(DynamicTonnedBackgroundColor), typeof(Color), typeof(FeedbackView));

        /// <summary>
        /// The propertyChanged callback runs only when the value actually changes; bool defaults to
        /// false.
        /// </summary>
        public static readonly BindableProperty IsSupportCallDialogVisibleProperty =
         BindableProperty.Create(nameof(IsSupportCallDialogVisible), typeof(bool), typeof(FeedbackView), propertyChanged: IsSupportCallDialogVisiblePropertyChanged);

        public static readonly BindableProperty IsReasonPickerVisibleProperty =
            BindableProperty.Create(nameof(IsReasonPickerVisible), typeof(bool), typeof(FeedbackView), propertyChanged: IsReasonPickerVisiblePropertyChanged);


        public static readonly BindableProperty IsPhotoSourcePickerVisibleProperty =
            BindableProperty.Create(nameof(IsPhotoSourcePickerVisible), typeof(bool), typeof(FeedbackView), propertyChanged: IsPhotoSourcePickerVisiblePropertyChanged);

        public static readonly BindableProperty IsTonnedBackgroundVisibleProperty =
            BindableProperty.Create(nameof(IsTonnedBackgroundVisible), typeof(bool), typeof(FeedbackView), propertyChanged: IsTonnedBackgroundVisiblePropertyChanged);

        public static readonly BindableProperty IsStorePickerVisibleProperty =
            BindableProperty.Create(nameof(IsStorePickerVisible), typeof(bool), typeof(FeedbackView), propertyChanged: IsStorePickerVisiblePropertyChanged);

        /// <summary>
        /// Commands have no default value and stay null until bound.
        /// </summary>
        public static readonly BindableProperty CallSupportCommandProperty =
            BindableProperty.Create(nameof(CallSupportCommand), typeof(ICommand), typeof(FeedbackView));

        public static readonly BindableProperty CapturePhotoCommandProperty =
            BindableProperty.Create(nameof(CapturePhotoCommand), typeof(ICommand), typeof(FeedbackView));

        public static readonly BindableProperty PickPhotoCommandProperty =
            BindableProperty.Create(nameof(PickPhotoCommand), typeof(ICommand), typeof(FeedbackView));

        public static readonly BindableProperty SetReasonCommandProperty =
            BindableProperty.Create(nameof(SetReasonCommand), typeof(ICommand), typeof(FeedbackView));

        public static readonly BindableProperty IsAttachmentsVisibleProperty =
            BindableProperty.Create(nameof(IsAttachmentsVisible), typeof(bool), typeof(FeedbackView), propertyChanged: IsAttachmentsVisiblePropertyChanged);

        /// <summary>
        /// Stays 0 until the layout handler has run.
        /// </summary>
        public static readonly BindableProperty WorkAreaHeightProperty =
            BindableProperty.Create(nameof(WorkAreaHeight), typeof(double), typeof(FeedbackView));

        public static readonly BindableProperty IsCameraSupportedProperty =
            BindableProperty.Create(nameof(IsCameraSupported), typeof(bool), typeof(FeedbackView));


        #endregion

        /// <summary>
        /// Builds the overlay layer after the first layout, when label bounds and RootGrid height
        /// are known.
        /// </summary>
        private async void LocationView_LayoutChanged(object sender, EventArgs e)
        {
            // Unsubscribes first so the setup runs once; otherwise each later layout change would
            // add another full set of overlays.
            LayoutChanged -= LocationView_LayoutChanged;

            PancakeView.TranslationY = DescriptionLabel.Bounds.Bottom;
            // Item2 is used as the label's Y offset within RootGrid.
            var descriptionLabelY = GetCoordRelToParent(DescriptionLabel, RootGrid).Item2;
            // Space left under the description, e.g. RootGrid height 800, label Y 100 and label
            // height 50 give 800 - (100 + 50) = 650.
            WorkAreaHeight = RootGrid.Height - (descriptionLabelY + DescriptionLabel.Height);

            // Yields on the UI context so each overlay is created in a separate turn rather than
            // in one long block.
            await Task.Delay(1);

            // The ResourceDictionary indexer throws on a missing key; the pattern only skips a
            // resource of the wrong type.
            if (Resources["IndicatorContentViewTemplate"] is DataTemplate indicatorTemplate)
            {
                RootGrid.Children.Add((Xamarin.Forms.View)indicatorTemplate.CreateContent());
            }

            await Task.Delay(1);

            // Created hidden and added after the indicator, so it covers the indicator but stays
            // below the pickers added next.
            _tonedBackgroundGrid = new MotionActionGrid { IsVisible = false };
            _tonedBackgroundGrid.SetBinding(BackgroundColorProperty, new Binding(nameof(DynamicTonnedBackgroundColor), BindingMode.OneWay, source: this));
            _tonedBackgroundGrid.Effects.Add(new TapEffect());
            _tonedBackgroundGrid.OnPress += TonedBackgroundVGrid_OnPress;
            RootGrid.Children.Add(_tonedBackgroundGrid);

            await Task.Delay(1);

            // The field is set and the view added only when the template yields a DraggableView;
            // otherwise nothing is added.
            if (Resources["ReasonPickerTemplate"] is DataTemplate reasonPickerTemplate
                && reasonPickerTemplate.CreateContent() is DraggableView reasonPickerView)
            {
                _reasonPickerDraggableView = reasonPickerView;
                RootGrid.Children.Add(_reasonPickerDraggableView);
            }

            await Task.Delay(1);

            if (Resources["SupportCallDialogTemplate"] is DataTemplate supportCallTemplate
                && supportCallTemplate.CreateContent() is DraggableView supportCallView)
            {
                _supportCallDraggableView = supportCallView;
                RootGrid.Children.Add(_supportCallDraggableView);
            }

            await Task.Delay(1);

            if (Resources["PhotoSourceTemplate"] is DataTemplate photoSourceTemplate
                && photoSourceTemplate.CreateContent() is DraggableView photoSourceView)
            {
                _photoSourceDraggableView = photoSourceView;
                RootGrid.Children.Add(_photoSourceDraggableView);
            }

            await Task.Delay(1);

            // Added last, so the store picker draws above every other overlay.
            if (Resources["StorePickerTemplate"] is DataTemplate storePickerTemplate
                && storePickerTemplate.CreateContent() is DraggableView storePickerView)
            {
                _storePickerDraggableView = storePickerView;
                RootGrid.Children.Add(_storePickerDraggableView);
            }
        }
    }
}
