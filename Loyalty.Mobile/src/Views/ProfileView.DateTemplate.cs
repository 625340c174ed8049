/*
 * Builds, in code, the row for a date field of a profile: a caption label above a tappable grid
 * that shows either the formatted date or a placeholder. Each call to LoadDataTemplate creates a
 * new tree. Bindings without an explicit source resolve against the row's binding context, the
 * date item, which supplies Name, IsValid, IsRequired, ReadOnly, IsEmptyValue and DateValue. A tap
 * runs StartChooseDateCommand from the nearest ancestor view model and passes it the item.
 */
using Loyalty.Mobile.ViewModels.Profile;
using Loyalty.Mobile.Views.Actions;
using Loyalty.Mobile.Views.Behaviors;
using Xamarin.CommunityToolkit.Converters;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Loyalty.Mobile.Views
{
    public partial class ProfileView : DisposableView
    {
        /// <summary>
        /// Holds no state and only hosts the factory method, so no controls are shared between
        /// rows.
        /// </summary>
        private sealed class DateTemplateLoader
        {
            internal object LoadDataTemplate()
            {
                // The root container stacks the caption over the date grid, inset by 20
                // horizontally and 10 vertically.
                var stackLayout = new StackLayout
                {
                    AutomationId = "DateTemplateStackLayout1",
                    Margin = new Thickness(20d, 10d, 20d, 10d)
                };

                var profileLabel = new ProfileLabel
                {
                    AutomationId = "DateTemplateProfileLabel1"
                };
                profileLabel.SetBinding(Label.TextProperty, new Binding("Name"));
                profileLabel.SetDynamicResource(VisualElement.StyleProperty, "16CaptionColorRegularLabelStyle");
                profileLabel.SetBinding(ProfileLabel.IsValidProperty, new Binding("IsValid"));
                profileLabel.SetBinding(ProfileLabel.IsRequiredProperty, new Binding("IsRequired"));
                profileLabel.SetBinding(ProfileLabel.ReadOnlyProperty, new Binding("ReadOnly"));
                profileLabel.SetBinding(ProfileLabel.IsEmptyValueProperty, new Binding("IsEmptyValue"));
                // The four colors come from dynamic resources, so the label follows them if the
                // application's resources change.
                profileLabel.SetDynamicResource(ProfileLabel.IsRequiredColorProperty, "RequiredPropertyColor");
                profileLabel.SetDynamicResource(ProfileLabel.IsReadOnlyColorProperty, "ReadOnlyPropertyColor");
                profileLabel.SetDynamicResource(ProfileLabel.DefaultColorProperty, "DefaulyPropertyColor");
                profileLabel.SetDynamicResource(ProfileLabel.InvalidColorProperty, "InvalidPropertyColor");

                var requiredFieldBehavior = new RequiredFieldLabelBehavior();
                // The behavior reads its inputs from the label rather than from the item. The
                // colors are copied once with OneTime, while the four state flags use the default
                // mode and follow the label, which in turn follows the item.
                requiredFieldBehavior.SetBinding(RequiredFieldLabelBehavior.IsRequiredColorProperty, new Binding("IsRequiredColor", BindingMode.OneTime, source: profileLabel));
                requiredFieldBehavior.SetBinding(RequiredFieldLabelBehavior.IsReadOnlyColorProperty, new Binding("IsReadOnlyColor", BindingMode.OneTime, source: profileLabel));
                requiredFieldBehavior.SetBinding(RequiredFieldLabelBehavior.DefaultColorProperty, new Binding("DefaultColor", BindingMode.OneTime, source: profileLabel));
                requiredFieldBehavior.SetBinding(RequiredFieldLabelBehavior.InvalidColorProperty, new Binding("InvalidColor", BindingMode.OneTime, source: profileLabel));
                requiredFieldBehavior.SetBinding(RequiredFieldLabelBehavior.IsRequiredProperty, new Binding("IsRequired", source: profileLabel));
                requiredFieldBehavior.SetBinding(RequiredFieldLabelBehavior.ReadOnlyProperty, new Binding("ReadOnly", source: profileLabel));
                requiredFieldBehavior.SetBinding(RequiredFieldLabelBehavior.IsValidProperty, new Binding("IsValid", source: profileLabel));
                requiredFieldBehavior.SetBinding(RequiredFieldLabelBehavior.IsEmptyValueProperty, new Binding("IsEmptyValue", source: profileLabel));
                profileLabel.Behaviors.Add(requiredFieldBehavior);
                stackLayout.Children.Add(profileLabel);

                var grid = new Grid
                {
                    AutomationId = "DateTemplateGrid1",
                    Margin = new Thickness(0d, 10d, 0d, 10d)
                };
                // InvertedBoolConverter turns a read-only item into a disabled grid. Because the
                // binding is OneTime, later change notifications for ReadOnly on the same item are
                // not followed.
                grid.SetBinding(VisualElement.IsEnabledProperty, new Binding("ReadOnly", BindingMode.OneTime, new InvertedBoolConverter()));

                var tapGesture = new TapGestureRecognizer();
                // The source walks up the visual parents to the first one whose binding context is
                // a CommonProfileViewModel and binds to that context, not to the row's item.
                var profileSource = new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(CommonProfileViewModel));
                tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("StartChooseDateCommand", BindingMode.OneTime, source: profileSource));
                // The path "." passes the whole bound item, so the command knows which date field
                // was tapped.
                tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding(".", BindingMode.OneTime));
                grid.GestureRecognizers.Add(tapGesture);

                var dateLabel = new Label
                {
                    AutomationId = "DateTemplateLabel1"
                };
                dateLabel.SetDynamicResource(VisualElement.StyleProperty, "16SpecificColorRegularLabelStyle");
                // DateValue is shown as a two-digit day, the full month name in the current
                // culture and a four-digit year.
                dateLabel.SetBinding(Label.TextProperty, new Binding("DateValue", BindingMode.OneWay, stringFormat: "{0:dd MMMM yyyy}"));

                // For a read-only item, the date text takes the read-only color resource.
                var readOnlyTrigger = new DataTrigger(typeof(Label))
                {
                    Binding = new Binding("ReadOnly", BindingMode.OneTime),
                    Value = "True"
                };
                readOnlyTrigger.Setters.Add(new Setter
                {
                    Property = Label.TextColorProperty,
                    Value = new DynamicResource("ReadOnlyPropertyColor")
                });
                dateLabel.Triggers.Add(readOnlyTrigger);

                var editableTrigger = new DataTrigger(typeof(Label))
                {
                    Binding = new Binding("ReadOnly", BindingMode.OneTime),
                    Value = "False"
                };
                editableTrigger.Setters.Add(new Setter
                {
                    Property = VisualElement.StyleProperty,
                    Value = new DynamicResource("InvalidPropertyColor")
                });
                dateLabel.Triggers.Add(editableTrigger);
                grid.Children.Add(dateLabel);

                // The placeholder starts fully transparent. Neither label sets a row or column, so
                // both sit in the same grid cell and overlap the date label.
                var emptyLabel = new Label
                {
                    Opacity = 0d,
                    Text = "Не указано"
                };
                emptyLabel.SetDynamicResource(VisualElement.StyleProperty, "16CaptionColorRegularLabelStyle");

                // The trigger is active when the converter reports that DateValue is null or
                // empty. The placeholder then fades in to full opacity over a duration of 150.
                var emptyTrigger = new DataTrigger(typeof(Label))
                {
                    Binding = new Binding("DateValue", BindingMode.OneWay, new IsNotNullOrEmptyConverter()),
                    Value = "False"
                };
                emptyTrigger.EnterActions.Add(new ViewOpacityAnimation
                {
                    SourceOpacity = 0d,
                    TargetOpacity = 1d,
                    Duration = 150d
                });
                // When a date appears, the exit action reverses the fade, so the placeholder
                // disappears without being removed from the layout.
                emptyTrigger.ExitActions.Add(new ViewOpacityAnimation
                {
                    SourceOpacity = 1d,
                    TargetOpacity = 0d,
                    Duration = 150d
                });
                emptyLabel.Triggers.Add(emptyTrigger);
                grid.Children.Add(emptyLabel);

                stackLayout.Children.Add(grid);
                // Callers receive the root StackLayout, typed as object.
                return stackLayout;
            }
        }
    }
}
