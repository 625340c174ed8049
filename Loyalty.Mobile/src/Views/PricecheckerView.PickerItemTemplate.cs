/*
 * Builds, in code, the view for each picker item: a centered label showing the item, whose style
 * swaps between two dynamic resources as its visual state changes.
 */
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Loyalty.Mobile.Views
{
    public partial class PricecheckerView
	{
		internal static object LoadItemTemplate()
		{
			var label = new Label
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				HorizontalTextAlignment = TextAlignment.Center
			};
			// This key matches the Normal state's style, so the label looks the same before and
			// after it first enters Normal.
			label.SetDynamicResource(VisualElement.StyleProperty, "18SpecificColorRegularLabelStyle");
			// The "." path binds the whole item, not one of its properties.
			label.SetBinding(Label.TextProperty, new Binding("."));

			var selectedState = new VisualState
			{
				Name = "Selected",
				TargetType = typeof(Label)
			};
			selectedState.Setters.Add(new Setter
			{
				Property = VisualElement.StyleProperty,
				Value = new DynamicResource("18ButtonTextColorRegularLabelStyle")
			});

			var normalState = new VisualState
			{
				Name = "Normal",
				TargetType = typeof(Label)
			};
			normalState.Setters.Add(new Setter
			{
				Property = VisualElement.StyleProperty,
				Value = new DynamicResource("18SpecificColorRegularLabelStyle")
			});

			var commonStateGroup = new VisualStateGroup { Name = "CommonStateGroup" };
			commonStateGroup.States.Add(selectedState);
			commonStateGroup.States.Add(normalState);

			var stateGroups = new VisualStateGroupList();
			stateGroups.Add(commonStateGroup);
			// The states only apply once the group list is attached to the label here.
			label.SetValue(VisualStateManager.VisualStateGroupsProperty, stateGroups);

			return label;
		}
	}
}
