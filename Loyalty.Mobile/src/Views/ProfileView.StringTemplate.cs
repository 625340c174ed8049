/*
 * Builds the repeated layout for one free-text profile field: a caption label, an editable entry
 * and an optional description beneath them. Each item's IsValid, IsRequired, ReadOnly and
 * IsEmptyValue values are bound onto the label. A behavior attached to the label then reads those
 * values back from the label itself rather than from the item. Colors are resolved as dynamic
 * resources, so they follow resource changes at runtime.
 */
using System.Windows.Input;
using Loyalty.Mobile.ViewModels.Profile;
using Loyalty.Mobile.Views.Behaviors;
using Loyalty.Mobile.Views.Selectors;
using MvvmHelpers;
using MvvmHelpers.Commands;
using Refractored.XamForms.PullToRefresh;
using Xamarin.CommunityToolkit.Converters;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace Loyalty.Mobile.Views
{
	public partial class ProfileView : DisposableView
	{
		private static DataTemplate CreateStringTemplate()
		{
			// The factory lambda runs once per realized item, so each item gets its own controls,
			// behavior and triggers; a single shared view could not sit under several parents.
			return new DataTemplate(() =>
			{
				var layout = new StackLayout
				{
					AutomationId = "StringTemplateStackLayout1",
					Margin = new Thickness(20, 10, 20, 10)
				};

				var label = new ProfileLabel
				{
					AutomationId = "StringTemplateProfileLabel1"
				};
				label.SetBinding(Label.TextProperty, "Name");
				label.SetDynamicResource(VisualElement.StyleProperty, "16CaptionColorRegularLabelStyle");
				label.SetBinding(ProfileLabel.IsValidProperty, "IsValid");
				label.SetBinding(ProfileLabel.IsRequiredProperty, "IsRequired");
				label.SetBinding(ProfileLabel.ReadOnlyProperty, "ReadOnly");
				label.SetBinding(ProfileLabel.IsEmptyValueProperty, "IsEmptyValue");
				label.SetDynamicResource(ProfileLabel.IsRequiredColorProperty, "RequiredPropertyColor");
				label.SetDynamicResource(ProfileLabel.IsReadOnlyColorProperty, "ReadOnlyPropertyColor");
				label.SetDynamicResource(ProfileLabel.DefaultColorProperty, "DefaulyPropertyColor");
				label.SetDynamicResource(ProfileLabel.InvalidColorProperty, "InvalidPropertyColor");

				var behavior = new RequiredFieldLabelBehavior();
				// The four colors are copied from the label once, when the binding is applied,
				// rather than tracked afterwards.
				behavior.SetBinding(RequiredFieldLabelBehavior.IsRequiredColorProperty, new Binding("IsRequiredColor", BindingMode.OneTime, source: label));
				behavior.SetBinding(RequiredFieldLabelBehavior.IsReadOnlyColorProperty, new Binding("IsReadOnlyColor", BindingMode.OneTime, source: label));
				behavior.SetBinding(RequiredFieldLabelBehavior.DefaultColorProperty, new Binding("DefaultColor", BindingMode.OneTime, source: label));
				behavior.SetBinding(RequiredFieldLabelBehavior.InvalidColorProperty, new Binding("InvalidColor", BindingMode.OneTime, source: label));
				// The state flags use the default mode so the behavior keeps following the label
				// as the bound item's values change.
				behavior.SetBinding(RequiredFieldLabelBehavior.IsRequiredProperty, new Binding("IsRequired", source: label));
				behavior.SetBinding(RequiredFieldLabelBehavior.ReadOnlyProperty, new Binding("ReadOnly", source: label));
				behavior.SetBinding(RequiredFieldLabelBehavior.IsValidProperty, new Binding("IsValid", source: label));
				behavior.SetBinding(RequiredFieldLabelBehavior.IsEmptyValueProperty, new Binding("IsEmptyValue", source: label));
				label.Behaviors.Add(behavior);
				layout.Children.Add(label);

				var entry = new NonBorderedEntry
				{
					AutomationId = "StringTemplateCustomEntry1",
					HorizontalOptions = LayoutOptions.FillAndExpand,
					Margin = new Thickness(0),
					Keyboard = Keyboard.Text
				};
				// TwoWay writes each edit back to StringValue on the item, not just displays it.
				entry.SetBinding(Entry.TextProperty, "StringValue", BindingMode.TwoWay);
				entry.SetDynamicResource(VisualElement.StyleProperty, "16SpecificColorRegularLabelStyle");

				// These triggers bind to IsValid on the entry's own binding context, the same item
				// the label uses, and set the text color when it matches the given value.
				var notValidTrigger = new DataTrigger(typeof(Entry))
				{
					Binding = new Binding("IsValid"),
					Value = "False"
				};
				notValidTrigger.Setters.Add(new Setter { Property = Entry.TextColorProperty, Value = new DynamicResource("InvalidPropertyColor") });
				entry.Triggers.Add(notValidTrigger);

				var validTrigger = new DataTrigger(typeof(Entry))
				{
					Binding = new Binding("IsValid"),
					Value = "True"
				};
				validTrigger.Setters.Add(new Setter { Property = Entry.TextColorProperty, Value = new DynamicResource("RequiredPropertyColor") });
				entry.Triggers.Add(validTrigger);

				// ReadOnly is read once for the item; matching it both recolors the text and makes
				// the entry ignore input, so the value stays visible but cannot be edited.
				var readOnlyTrigger = new DataTrigger(typeof(Entry))
				{
					Binding = new Binding("ReadOnly", BindingMode.OneTime),
					Value = "True"
				};
				readOnlyTrigger.Setters.Add(new Setter { Property = Entry.TextColorProperty, Value = new DynamicResource("ReadOnlyPropertyColor") });
				readOnlyTrigger.Setters.Add(new Setter { Property = VisualElement.InputTransparentProperty, Value = true });
				entry.Triggers.Add(readOnlyTrigger);
				layout.Children.Add(entry);

				var description = new Label();
				description.SetDynamicResource(VisualElement.StyleProperty, "12CaptionColorRegularLabelStyle");
				description.SetBinding(Label.TextProperty, "Description");
				// The description is hidden when its text is null or empty, so fields without one
				// leave no blank line under the entry.
				description.SetBinding(VisualElement.IsVisibleProperty, new Binding("Description", converter: new IsNotNullOrEmptyConverter()));
				layout.Children.Add(description);

				return layout;
			});
		}
	}
}
