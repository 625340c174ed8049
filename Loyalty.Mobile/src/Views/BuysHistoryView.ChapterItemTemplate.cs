/*
 * Supplies a template that builds one centered, full-width label per item, bound to the item's
 * Title. Visual states swap the label's style between two dynamic style resources as the item is
 * selected or returns to normal. The template is created once per view instance.
 */
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;
using Loyalty.Mobile.Views;

namespace Loyalty.Mobile.Views
{
	public partial class BuysHistoryView : DisposableView
    {
		public DataTemplate TitleItemTemplate { get; } = new DataTemplate(() =>
		{
			var label = new Label
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				HorizontalTextAlignment = TextAlignment.Center
			};
			// A dynamic resource, so the style is looked up by key and follows later changes to
			// that resource.
			label.SetDynamicResource(VisualElement.StyleProperty, "18SpecificColorRegularLabelStyle");
			label.SetBinding(Label.TextProperty, "Title");

			var selectedState = new VisualState { Name = "Selected", TargetType = typeof(Label) };
			selectedState.Setters.Add(new Setter
			{
				Property = VisualElement.StyleProperty,
				Value = new DynamicResource("18ButtonTextColorRegularLabelStyle")
			});

			// Normal reapplies the same style the label starts with, so deselecting restores the
			// original look.
			var normalState = new VisualState { Name = "Normal", TargetType = typeof(Label) };
			normalState.Setters.Add(new Setter
			{
				Property = VisualElement.StyleProperty,
				Value = new DynamicResource("18SpecificColorRegularLabelStyle")
			});

			var commonStateGroup = new VisualStateGroup { Name = "CommonStateGroup" };
			commonStateGroup.States.Add(selectedState);
			commonStateGroup.States.Add(normalState);

			var groups = new VisualStateGroupList();
			groups.Add(commonStateGroup);
			// Attaching the groups lets the visual state manager switch the label between these
			// two states by name.
			VisualStateManager.SetVisualStateGroups(label, groups);

			return label;
		});
	}
}
