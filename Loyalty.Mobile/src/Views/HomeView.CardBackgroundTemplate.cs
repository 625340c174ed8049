/*
 * Builds two HomeView views in code: a card background image and a semi-transparent hint overlay.
 * The image's opacity follows the templated parent's BindingContext, while the hint label reads
 * its text from the nearest ancestor HomeViewModel. Background colors and the label style are
 * dynamic resources, so they follow resource changes.
 */
using Loyalty.Mobile.ViewModels;
using Xamarin.Forms;

namespace Loyalty.Mobile.Views
{
	public partial class HomeView : ContentView
	{
		private static object LoadCardBackgroundTemplate()
		{
			Image cardBackgroundImage = new Image
			{
				AutomationId = "CardBackgroundTemplateImage1",
				Aspect = Aspect.AspectFill
			};
#pragma warning disable CS0618
			cardBackgroundImage.SetBinding(VisualElement.OpacityProperty, new TemplateBinding("BindingContext.CardBackgroundImageOpacity", BindingMode.OneWay));
#pragma warning restore CS0618
			cardBackgroundImage.SetDynamicResource(VisualElement.BackgroundColorProperty, "PageBackgroundColor");
			// Platforms other than iOS and Android get no Source, leaving only the background
			// color.
			switch (Device.RuntimePlatform)
			{
				case Device.iOS:
					cardBackgroundImage.Source = "Images/detail_page_splash.png";
					break;
				case Device.Android:
					cardBackgroundImage.Source = "detail_page_splash.png";
					break;
			}
			return cardBackgroundImage;
		}

		private static object LoadBarcodeHintTemplate()
		{
			Grid barcodeHintGrid = new Grid();
			barcodeHintGrid.SetDynamicResource(VisualElement.BackgroundColorProperty, "PageBackgroundColor");
			barcodeHintGrid.Opacity = 0.7;

			Label barcodeHintLabel = new Label
			{
				Margin = new Thickness(10, 0, 10, 0),
				HorizontalOptions = LayoutOptions.End,
				VerticalOptions = LayoutOptions.Center
			};
			barcodeHintLabel.SetDynamicResource(VisualElement.StyleProperty, "16SpecificColorRegularLabelStyle");
			// OneTime reads ShowBarcodeForCard once; later changes do not update the label.
			barcodeHintLabel.SetBinding(Label.TextProperty, new Binding(
				"ShowBarcodeForCard",
				BindingMode.OneTime,
				source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(HomeViewModel))));
			barcodeHintGrid.Children.Add(barcodeHintLabel);
			return barcodeHintGrid;
		}
	}
}
