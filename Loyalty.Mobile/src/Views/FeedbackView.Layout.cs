/*
 * Builds the feedback screen's visual tree in code. It registers eight data templates as
 * resources, then nests a title, a description band and a rounded scrolling form in a root grid
 * bound to AssociatedViewModel.
 */
namespace Loyalty.Mobile.Views
{
	using System.Collections.Generic;
	using Loyalty.Mobile.ViewModels;
	using Xamarin.CommunityToolkit.Converters;
	using Xamarin.CommunityToolkit.Extensions;
	using Xamarin.Forms;
	using Xamarin.Forms.Internals;
	using Xamarin.Forms.Xaml;

	public partial class FeedbackView : DisposableView
	{
		private FeedbackView View;
		private Grid RootGrid;
		private Grid MainContentGrid;
		private StackLayout DescriptionLayout;
		private Label DescriptionLabel;
		private BoxView DescriptionBoxView;
		private Xamarin.Forms.PancakeView.PancakeView PancakeView;
		private ScrollView MainScrollView;
		private StackLayout CallbackStackLayout;
		private StackLayout ReasonStackLayout;
		private Frame ResonPickerFrame;
		private Label SelectStoreLabel;
		private Label AddPhotoLabel;
		/// <summary>
		/// Starts hidden with zero opacity.
		/// </summary>
		private StackLayout AttachmentsLayout;
		private ActionButton SendFeedbackButton;

		/// <summary>
		/// The scroll view shares a grid cell with DescriptionLayout and draws over it. A spacer
		/// bound to DescriptionLabel's height therefore starts the form below the description.
		/// </summary>
		private void InitializeComponent()
		{
			View = this;
			NameScope.SetNameScope(this, new NameScope());
			NameScope.GetNameScope(this).RegisterName("View", this);

			var reasonItemLoader = new ReasonItemTemplateLoader { root = this };
			var reasonItemTemplate = new DataTemplate(reasonItemLoader.LoadDataTemplate);
			reasonItemLoader.parentValues = new object[] { reasonItemTemplate, this };
			Resources.Add("ReasonItemTemplate", reasonItemTemplate);

			var attachesContentViewLoader = new AttachesContentViewTemplateLoader { root = this };
			var attachesContentViewTemplate = new DataTemplate(attachesContentViewLoader.LoadDataTemplate);
			attachesContentViewLoader.parentValues = new object[] { attachesContentViewTemplate, this };
			Resources.Add("AttachesContentViewTemplate", attachesContentViewTemplate);

			var reasonPickerLoader = new ReasonPickerTemplateLoader { root = this };
			var reasonPickerTemplate = new DataTemplate(reasonPickerLoader.LoadDataTemplate);
			reasonPickerLoader.parentValues = new object[] { reasonPickerTemplate, this };
			Resources.Add("ReasonPickerTemplate", reasonPickerTemplate);

			var supportCallDialogLoader = new SupportCallDialogTemplateLoader { root = this };
			var supportCallDialogTemplate = new DataTemplate(supportCallDialogLoader.LoadDataTemplate);
			supportCallDialogLoader.parentValues = new object[] { supportCallDialogTemplate, this };
			Resources.Add("SupportCallDialogTemplate", supportCallDialogTemplate);

			var indicatorContentViewLoader = new IndicatorContentViewTemplateLoader { root = this };
			var indicatorContentViewTemplate = new DataTemplate(indicatorContentViewLoader.LoadDataTemplate);
			indicatorContentViewLoader.parentValues = new object[] { indicatorContentViewTemplate, this };
			Resources.Add("IndicatorContentViewTemplate", indicatorContentViewTemplate);

			var photoSourceLoader = new PhotoSourceTemplateLoader { root = this };
			var photoSourceTemplate = new DataTemplate(photoSourceLoader.LoadDataTemplate);
			photoSourceLoader.parentValues = new object[] { photoSourceTemplate, this };
			Resources.Add("PhotoSourceTemplate", photoSourceTemplate);

			var selectionModeItemLoader = new SelectionModeItemTemplateLoader { root = this };
			var selectionModeItemTemplate = new DataTemplate(selectionModeItemLoader.LoadDataTemplate);
			selectionModeItemLoader.parentValues = new object[] { selectionModeItemTemplate, this };
			Resources.Add("SelectionModeItemTemplate", selectionModeItemTemplate);

			var storePickerLoader = new StorePickerTemplateLoader { root = this };
			var storePickerTemplate = new DataTemplate(storePickerLoader.LoadDataTemplate);
			storePickerLoader.parentValues = new object[] { storePickerTemplate, this };
			Resources.Add("StorePickerTemplate", storePickerTemplate);

			RootGrid = new Grid();
			RootGrid.SetBinding(BindableObject.BindingContextProperty, new Binding("AssociatedViewModel", BindingMode.OneTime));
			RootGrid.SetBinding(VisualElement.BackgroundColorProperty, new Binding("CustomerProvider.ToolbarColor", BindingMode.OneTime));

			var contentLayout = new StackLayout
			{
				Spacing = 20,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand
			};

			var titleLabel = new Label
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalTextAlignment = TextAlignment.End,
				Margin = new Thickness(0, 20, 0, 0),
				Padding = new Thickness(20, 0),
				FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
				LineBreakMode = LineBreakMode.TailTruncation,
				MaxLines = 1
			};
			titleLabel.SetDynamicResource(VisualElement.StyleProperty, "BoldLabelStyle");
			titleLabel.SetBinding(Label.TextColorProperty, new Binding("CustomerProvider.ToolbarTextColor", BindingMode.OneTime));
			titleLabel.SetBinding(Label.TextProperty, new Binding("Title", BindingMode.OneTime));
			contentLayout.Children.Add(titleLabel);

			MainContentGrid = new Grid
			{
				VerticalOptions = LayoutOptions.FillAndExpand,
				IsClippedToBounds = true
			};

			DescriptionLayout = new StackLayout
			{
				Spacing = 0,
				Padding = new Thickness(20, 0, 20, 0)
			};

			DescriptionLabel = new Label
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.Start,
				FontSize = 16,
				Padding = new Thickness(0, 0, 0, 20)
			};
			DescriptionLabel.SetBinding(VisualElement.BackgroundColorProperty, new Binding("CustomerProvider.ToolbarColor", BindingMode.OneTime));
			DescriptionLabel.SetBinding(Label.TextProperty, new Binding("Description", BindingMode.OneTime));
			DescriptionLabel.SetDynamicResource(VisualElement.StyleProperty, "RegularLabelStyle");
			DescriptionLabel.SetBinding(Label.TextColorProperty, new Binding("CustomerProvider.ToolbarTextColor", BindingMode.OneTime));
			DescriptionLayout.Children.Add(DescriptionLabel);

			DescriptionBoxView = new BoxView
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.Start,
				HeightRequest = 20
			};
			DescriptionBoxView.SetBinding(VisualElement.BackgroundColorProperty, new Binding("CustomerProvider.ToolbarColor", BindingMode.OneTime));
			DescriptionLayout.Children.Add(DescriptionBoxView);
			MainContentGrid.Children.Add(DescriptionLayout);

			PancakeView = new Xamarin.Forms.PancakeView.PancakeView
			{
				CornerRadius = new CornerRadius(20, 20, 0, 0)
			};
			PancakeView.SetDynamicResource(VisualElement.BackgroundColorProperty, "BackgroundColor");
			MainContentGrid.Children.Add(PancakeView);

			MainScrollView = new ScrollView
			{
				VerticalScrollBarVisibility = ScrollBarVisibility.Never
			};
			MainScrollView.Scrolled += ScrollView_Scrolled;

			var scrollContentLayout = new StackLayout
			{
				Padding = new Thickness(20, 10, 20, 10),
				Spacing = 15
			};

			var descriptionSpacer = new Grid();
			descriptionSpacer.SetBinding(VisualElement.HeightRequestProperty, new Binding("Height", source: DescriptionLabel));
			scrollContentLayout.Children.Add(descriptionSpacer);

			CallbackStackLayout = new StackLayout
			{
				Orientation = StackOrientation.Horizontal,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Spacing = 15
			};
			var callSupportTapGesture = new TapGestureRecognizer();
			callSupportTapGesture.Tapped += ShowCallSupportStackLayout_Tapped;
			CallbackStackLayout.GestureRecognizers.Add(callSupportTapGesture);

			var callImage = new Image
			{
				HorizontalOptions = LayoutOptions.Start,
				VerticalOptions = LayoutOptions.Center,
				HeightRequest = 40,
				WidthRequest = 40
			};
			var callImageSource = new OnPlatform<FileImageSource>();
			callImageSource.Platforms.Add(new On { Platform = new List<string> { Device.iOS }, Value = "Images/call.png" });
			callImageSource.Platforms.Add(new On { Platform = new List<string> { Device.Android }, Value = "call.png" });
			callImage.Source = callImageSource;
			CallbackStackLayout.Children.Add(callImage);

			var supportPhoneLabel = new Label
			{
				VerticalOptions = LayoutOptions.Center
			};
			supportPhoneLabel.SetDynamicResource(VisualElement.StyleProperty, "20SpecificColorBoldLabelStyle");
			supportPhoneLabel.SetBinding(Label.TextProperty, new Binding("SupportPhoneNumber", BindingMode.OneTime));
			CallbackStackLayout.Children.Add(supportPhoneLabel);
			scrollContentLayout.Children.Add(CallbackStackLayout);

			ReasonStackLayout = new StackLayout
			{
				Spacing = 5
			};

			var reasonCaptionLabel = new Label
			{
				HorizontalOptions = LayoutOptions.StartAndExpand,
				HorizontalTextAlignment = TextAlignment.Center,
				InputTransparent = true
			};
			reasonCaptionLabel.SetDynamicResource(VisualElement.StyleProperty, "16CaptionColorRegularLabelStyle");
			reasonCaptionLabel.SetBinding(Label.TextProperty, new TranslateExtension { Text = "FeedbackReasonCaption" }.ProvideValue(null));
			ReasonStackLayout.Children.Add(reasonCaptionLabel);

			ResonPickerFrame = new Frame
			{
				HasShadow = false,
				Padding = new Thickness(10),
				Margin = new Thickness(0),
				CornerRadius = 20
			};
			ResonPickerFrame.SetDynamicResource(Frame.OutlineColorProperty, "FrameBorderColor");
			ResonPickerFrame.SetBinding(VisualElement.IsEnabledProperty, new Binding("AreReasonsLoading", converter: new InvertedBoolConverter()));
			var reasonPickerTapGesture = new TapGestureRecognizer();
			reasonPickerTapGesture.Tapped += ShowReasonPicker_Tapped;
			ResonPickerFrame.GestureRecognizers.Add(reasonPickerTapGesture);

			var reasonPickerGrid = new Grid();

			var selectedReasonLayout = new StackLayout
			{
				Orientation = StackOrientation.Horizontal,
				HorizontalOptions = LayoutOptions.FillAndExpand
			};

			var selectedReasonLabel = new Label
			{
				HorizontalOptions = LayoutOptions.StartAndExpand,
				HorizontalTextAlignment = TextAlignment.Center
			};
			selectedReasonLabel.SetDynamicResource(VisualElement.StyleProperty, "18SpecificColorRegularLabelStyle");
			selectedReasonLabel.SetBinding(Label.TextProperty, new Binding("SelectedReason.Caption", BindingMode.OneWay));
			selectedReasonLayout.Children.Add(selectedReasonLabel);

			var expandImage = new Image
			{
				WidthRequest = 20,
				HeightRequest = 20,
				HorizontalOptions = LayoutOptions.Center,
				VerticalOptions = LayoutOptions.Center
			};
			var expandImageSource = new OnPlatform<FileImageSource>();
			expandImageSource.Platforms.Add(new On { Platform = new List<string> { Device.iOS }, Value = "Images/expand_down.png" });
			expandImageSource.Platforms.Add(new On { Platform = new List<string> { Device.Android }, Value = "expand_down.png" });
			expandImage.Source = expandImageSource;
			selectedReasonLayout.Children.Add(expandImage);
			reasonPickerGrid.Children.Add(selectedReasonLayout);

			var reasonsActivityIndicator = new ActivityIndicator
			{
				VerticalOptions = LayoutOptions.Center,
				HorizontalOptions = LayoutOptions.Start,
				HeightRequest = 20,
				WidthRequest = 20
			};
			reasonsActivityIndicator.SetBinding(VisualElement.IsVisibleProperty, new Binding("AreReasonsLoading", BindingMode.OneWay));
			reasonsActivityIndicator.SetBinding(ActivityIndicator.IsRunningProperty, new Binding("AreReasonsLoading", BindingMode.OneWay));
			reasonsActivityIndicator.SetBinding(ActivityIndicator.ColorProperty, new Binding("CustomerProvider.ActivityIndicatorColor", BindingMode.OneTime));
			var reasonsActivityIndicatorScale = new OnPlatform<double>();
			reasonsActivityIndicatorScale.Platforms.Add(new On { Platform = new List<string> { Device.iOS }, Value = "1.5" });
			reasonsActivityIndicatorScale.Platforms.Add(new On { Platform = new List<string> { Device.Android }, Value = "1" });
			reasonsActivityIndicator.Scale = reasonsActivityIndicatorScale;
			reasonPickerGrid.Children.Add(reasonsActivityIndicator);

			ResonPickerFrame.Content = reasonPickerGrid;
			ReasonStackLayout.Children.Add(ResonPickerFrame);
			scrollContentLayout.Children.Add(ReasonStackLayout);

			var feedbackContentLayout = new StackLayout
			{
				Spacing = 5
			};

			var feedbackContentCaptionLabel = new Label
			{
				HorizontalOptions = LayoutOptions.StartAndExpand
			};
			feedbackContentCaptionLabel.SetDynamicResource(VisualElement.StyleProperty, "16CaptionColorRegularLabelStyle");
			feedbackContentCaptionLabel.SetBinding(Label.TextProperty, new TranslateExtension { Text = "FeedbackContentCaption" }.ProvideValue(null));
			feedbackContentLayout.Children.Add(feedbackContentCaptionLabel);

			var feedbackContentFrame = new Frame
			{
				HasShadow = false,
				Padding = new Thickness(5),
				Margin = new Thickness(0)
			};
			feedbackContentFrame.SetDynamicResource(Frame.OutlineColorProperty, "FrameBorderColor");
			feedbackContentFrame.CornerRadius = 20;

			var reasonEditor = new EditorNonUnderline
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				HeightRequest = 100
			};
			reasonEditor.SetDynamicResource(VisualElement.StyleProperty, "18SpecificColorRegularLabelStyle");
			reasonEditor.SetBinding(Editor.PlaceholderProperty, new TranslateExtension { Text = "ReasonPlaceholder" }.ProvideValue(null));
			reasonEditor.SetBinding(Editor.TextProperty, new Binding("ReasonContent", BindingMode.OneWayToSource));
			feedbackContentFrame.Content = reasonEditor;
			feedbackContentLayout.Children.Add(feedbackContentFrame);
			scrollContentLayout.Children.Add(feedbackContentLayout);

			SelectStoreLabel = new Label();
			SelectStoreLabel.SetDynamicResource(VisualElement.StyleProperty, "16ReferenceColorRegularLabelStyle");
			SelectStoreLabel.SetBinding(Label.TextProperty, new Binding("SelectedStoreInfoViewModel.Address", BindingMode.OneWay));
			SelectStoreLabel.TextDecorations = TextDecorations.Underline;
			var selectStoreTapGesture = new TapGestureRecognizer();
			selectStoreTapGesture.Tapped += PointTheStoreLabel_Tapped;
			SelectStoreLabel.GestureRecognizers.Add(selectStoreTapGesture);
			scrollContentLayout.Children.Add(SelectStoreLabel);

			var photoLayout = new StackLayout
			{
				Spacing = 5
			};

			AddPhotoLabel = new Label();
			AddPhotoLabel.SetBinding(Label.TextProperty, new TranslateExtension { Text = "AddPhoto" }.ProvideValue(null));
			AddPhotoLabel.SetBinding(VisualElement.InputTransparentProperty, new Binding("CanAddPhoto", converter: new InvertedBoolConverter()));
			AddPhotoLabel.SetDynamicResource(VisualElement.StyleProperty, "16ReferenceColorRegularLabelStyle");
			AddPhotoLabel.TextDecorations = TextDecorations.Underline;
			var addPhotoTapGesture = new TapGestureRecognizer();
			addPhotoTapGesture.Tapped += AddPhotoLabel_Tapped;
			AddPhotoLabel.GestureRecognizers.Add(addPhotoTapGesture);
			photoLayout.Children.Add(AddPhotoLabel);

			var maxPhotoCountLabel = new Label();
			maxPhotoCountLabel.SetDynamicResource(VisualElement.StyleProperty, "13CaptionColorRegularLabelStyle");
			maxPhotoCountLabel.SetBinding(Label.TextProperty, new Binding("MaxPhotoCountCaption", BindingMode.OneTime));
			photoLayout.Children.Add(maxPhotoCountLabel);

			AttachmentsLayout = new StackLayout
			{
				IsVisible = false,
				Opacity = 0
			};
			photoLayout.Children.Add(AttachmentsLayout);
			scrollContentLayout.Children.Add(photoLayout);

			var callMeLayout = new StackLayout
			{
				Orientation = StackOrientation.Horizontal
			};

			var callMeLabel = new Label
			{
				HorizontalOptions = LayoutOptions.StartAndExpand
			};
			callMeLabel.SetDynamicResource(VisualElement.StyleProperty, "16CaptionColorRegularLabelStyle");
			callMeLabel.SetBinding(Label.TextProperty, new TranslateExtension { Text = "CallMeCaption" }.ProvideValue(null));
			callMeLayout.Children.Add(callMeLabel);

			var callbackSwitch = new Switch();
			callbackSwitch.SetBinding(Switch.IsToggledProperty, new Binding("ShouldCallbackUser", BindingMode.OneWayToSource));
			callMeLayout.Children.Add(callbackSwitch);
			scrollContentLayout.Children.Add(callMeLayout);

			SendFeedbackButton = new ActionButton();
			SendFeedbackButton.SetBinding(ActionButton.CaptionProperty, new TranslateExtension { Text = "SendFeedbackButtonCaption" }.ProvideValue(null));
			SendFeedbackButton.SetBinding(ActionButton.IsActiveProperty, new Binding("SendFeedbackCommandCanExecute", BindingMode.OneWay));
			SendFeedbackButton.SetBinding(ActionButton.CommandProperty, new Binding("SendFeedbackCommand", BindingMode.OneTime));
			scrollContentLayout.Children.Add(SendFeedbackButton);

			MainScrollView.Content = scrollContentLayout;
			MainContentGrid.Children.Add(MainScrollView);
			contentLayout.Children.Add(MainContentGrid);
			RootGrid.Children.Add(contentLayout);

			Content = RootGrid;
		}
	}
}
