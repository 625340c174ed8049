/*
 * Builds the price checker's flyout and result templates in code, as methods the view's
 * DataTemplates call. The success panel is a DraggableView whose grid holds the result layout,
 * with the scan layout laid over it in the same cell. The result layout's BindingContext is the
 * page view model's PricecheckerResultViewModel, and it is visible only while that model is set.
 * The scanner's results, its size and the scan layout's changes go to code-behind handlers. Panel
 * height and visibility bind to properties on this view.
 */
using Loyalty.Mobile.ViewModels;
using Loyalty.Mobile.Views.Enums;
using Xamarin.CommunityToolkit.Converters;
using Xamarin.Forms;
using ZXing.Net.Mobile.Forms;

namespace Loyalty.Mobile.Views
{
    public partial class PricecheckerView : DisposableView
    {
        /// <summary>
        /// Each call builds a fresh template and creates new content from it.
        /// </summary>
        private object LoadStoreSelectTemplate() => CreateStorePickerFlyoutTemplate().CreateContent();

        /// <summary>
        /// Selection-mode items reuse the same view as the ordinary item template.
        /// </summary>
        private object LoadSelectionModeItemTemplate() => LoadItemTemplate();

        private object LoadPriceCheckFailedResultTemplate() => CreatePriceCheckFailedView();

        /// <summary>
        /// The panel shown after a found price: the store, the good with its code, the gift price
        /// over the struck ordinary price, and a repeat-scan button.
        /// </summary>
        private object LoadPriceCheckSucceededResultTemplate()
        {
            // Captions and the store address come from the ancestor PricecheckerViewModel, and the
            // remaining paths come from the result model.
            var pricecheckerViewModel = new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(PricecheckerViewModel));
            var notEmpty = new IsNotNullOrEmptyConverter();

            // Paths without fromPageViewModel resolve against the result model the labels inherit.
            // hideEmpty hides a label whose value is null or empty, and OneTime checks this only
            // once, when the binding context first applies.
            Label CreateLabel(string style, string path, bool fromPageViewModel = false, bool hideEmpty = false)
            {
                var label = new Label();
                label.SetDynamicResource(StyleProperty, style);
                label.SetBinding(Label.TextProperty, new Binding(path, BindingMode.OneWay, source: fromPageViewModel ? pricecheckerViewModel : null));
                if (hideEmpty)
                    label.SetBinding(IsVisibleProperty, new Binding(path, BindingMode.OneTime, notEmpty));
                return label;
            }

            // A spacing of 0 keeps a caption tight to its value; the groups themselves are spaced
            // 15 apart by resultLayout.
            StackLayout CreateGroup(params View[] children)
            {
                var group = new StackLayout { Spacing = 0 };
                foreach (var child in children)
                    group.Children.Add(child);
                return group;
            }

            var ordinaryPriceLabel = CreateLabel("20AccrualColorRegularLabelStyle", nameof(PricecheckerResultViewModel.OrdinaryPrice), hideEmpty: true);
            ordinaryPriceLabel.Opacity = 0.6;
            // When a gift price exists, the dimmed ordinary price is struck through beneath it;
            // without one, the ordinary price stays unstruck. OneTime checks this once.
            var giftPriceTrigger = new DataTrigger(typeof(Label))
            {
                Binding = new Binding(nameof(PricecheckerResultViewModel.GiftPrice), BindingMode.OneTime, notEmpty),
                Value = true
            };
            giftPriceTrigger.Setters.Add(new Setter { Property = Label.TextDecorationsProperty, Value = TextDecorations.Strikethrough });
            ordinaryPriceLabel.Triggers.Add(giftPriceTrigger);

            var resultLayout = new StackLayout
            {
                Spacing = 15,
                Children =
                {
                    CreateGroup(CreateLabel("16CaptionColorRegularLabelStyle", "StoreCaption", true),
                        CreateLabel("18SpecificColorRegularLabelStyle", "StoreInfoViewModel.Address", true)),
                    CreateGroup(CreateLabel("16CaptionColorRegularLabelStyle", nameof(PricecheckerResultViewModel.GoodTitle)),
                        CreateLabel("24SpecificColorRegularLabelStyle", nameof(PricecheckerResultViewModel.Name)),
                        CreateLabel("16CaptionColorRegularLabelStyle", nameof(PricecheckerResultViewModel.Description), hideEmpty: true)),
                    CreateGroup(CreateLabel("16CaptionColorRegularLabelStyle", nameof(PricecheckerResultViewModel.CodeTitle)),
                        CreateLabel("18SpecificColorRegularLabelStyle", nameof(PricecheckerResultViewModel.Code))),
                    CreateGroup(CreateLabel("16CaptionColorRegularLabelStyle", nameof(PricecheckerResultViewModel.PriceTitle)),
                        CreateLabel("20AccrualColorRegularLabelStyle", nameof(PricecheckerResultViewModel.GiftPrice), hideEmpty: true),
                        ordinaryPriceLabel)
                }
            };

            // IsActive is set true so the button starts active. A tap reuses the scan button's
            // handler.
            var repeatScanButton = new ActionButton { AutomationId = "ActionButton", VerticalOptions = LayoutOptions.EndAndExpand };
            repeatScanButton.SetValue(ActionButton.IsActiveProperty, true);
            repeatScanButton.Tapped += ScanBarButton_Tapped;
            repeatScanButton.SetBinding(ActionButton.CaptionProperty, new Binding("RepeatScanCommandButtonCaption", BindingMode.OneTime, source: pricecheckerViewModel));

            var contentLayout = new StackLayout
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                Children =
                {
                    new ScrollView { VerticalScrollBarVisibility = ScrollBarVisibility.Never, Padding = new Thickness(10, 0), Content = resultLayout },
                    repeatScanButton
                }
            };
            // Binding the BindingContext with no source resolves against the inherited page view
            // model, so every label below binds to the result model.
            contentLayout.SetBinding(BindingContextProperty, new Binding(nameof(PricecheckerViewModel.PricecheckerResultViewModel)));
            // This is bound to the page model directly, because the layout's own context is the
            // result model; with no result the layout hides.
            contentLayout.SetBinding(IsVisibleProperty, new Binding(nameof(PricecheckerViewModel.PricecheckerResultViewModel), source: pricecheckerViewModel, converter: notEmpty));

            // The scan area over the result: the camera preview with its description.
            var scanDescriptionLabel = new Label { VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.Center, HorizontalTextAlignment = TextAlignment.Center };
            scanDescriptionLabel.SetDynamicResource(StyleProperty, "20SpecificColorRegularLabelStyle");
            scanDescriptionLabel.SetBinding(Label.TextProperty, new Binding("ScanDescription", BindingMode.OneTime, source: pricecheckerViewModel));
            // Scanning starts as soon as the view is created. Results and size changes go to
            // code-behind handlers.
            var scannerView = new ZXingScannerView { AutomationId = "ZXingScannerView", IsScanning = true, HorizontalOptions = LayoutOptions.Fill, VerticalOptions = LayoutOptions.Fill };
            scannerView.OnScanResult += ZXingScannerView_OnScanResult;
            scannerView.SizeChanged += ZXingScannerView_SizeChanged;
            var scanLayout = new StackLayout { VerticalOptions = LayoutOptions.FillAndExpand, Children = { scanDescriptionLabel, new Grid { VerticalOptions = LayoutOptions.FillAndExpand, Children = { scannerView } } } };
            scanLayout.SetDynamicResource(BackgroundColorProperty, "BackgroundColor");
            scanLayout.LayoutChanged += ScanView_LayoutChanged;

            // Both layouts share one grid cell, and scanLayout, added last, lies over the result.
            var succeededResultView = new DraggableView { IsDragEnabled = true, SnapType = SnapType.Down, Content = new Grid { Children = { contentLayout, scanLayout } } };
            // ScanAreaHeight on this view sets the height the panel wants.
            succeededResultView.SetBinding(DraggableView.DesiredHeightProperty, new Binding(nameof(ScanAreaHeight), source: this));
            // TwoWay lets a change on either side, on the panel or on this view's
            // IsPriceCheckSucceededResultVisible, flow to the other.
            succeededResultView.SetBinding(FlyoutView.ShouldBeVisibleProperty, new Binding(nameof(IsPriceCheckSucceededResultVisible), BindingMode.TwoWay, source: this));
            return succeededResultView;
        }
    }
}
