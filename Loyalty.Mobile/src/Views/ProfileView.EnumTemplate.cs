/*
 * Builds in code the visual tree for one enum-valued profile field: a caption label coloured by
 * the field's state, a tappable value area, and a dimming overlay with a spinner. Each call
 * returns a freshly built Grid, so no control is shared between items. All plain bindings resolve
 * against the item's binding context, which supplies Name, EnumValue, ReadOnly, IsUpdating, Values
 * and the validity flags. A tap on the value area passes the item to a command found on the
 * nearest ancestor CommonProfileViewModel. The overlay stays in front until both of its trigger
 * conditions hold.
 */
using Loyalty.Mobile.ViewModels.Profile;
using Loyalty.Mobile.Views.Actions;
using Loyalty.Mobile.Views.Behaviors;
using Shiny.Notifications;
using Xamarin.CommunityToolkit.Converters;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace Loyalty.Mobile.Views
{
    public partial class ProfileView : DisposableView
    {
        private sealed partial class EnumDataTemplate
        {
            /// <summary>
            /// Creates every control anew on each call and caches nothing, so the returned root can
            /// belong to only one item.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var root = new Grid
                {
                    AutomationId = "EnumTemplateGrid1",
                    Margin = new Thickness(20, 10, 20, 10)
                };

                var stackLayout = new StackLayout { AutomationId = "EnumTemplateStackLayout1" };

                // The caption binds the item's validity, required, read-only and empty flags, and
                // it takes its four state colours from dynamic resources, so a theme change
                // reaches it without a rebind.
                var label = new ProfileLabel { AutomationId = "EnumTemplateProfileLabel1" };
                label.SetBinding(Label.TextProperty, new Binding("Name"));
                label.SetDynamicResource(VisualElement.StyleProperty, "16CaptionColorRegularLabelStyle");
                label.SetBinding(ProfileLabel.IsValidProperty, new Binding("IsValid"));
                label.SetBinding(ProfileLabel.IsRequiredProperty, new Binding("IsRequired"));
                label.SetBinding(ProfileLabel.ReadOnlyProperty, new Binding("ReadOnly"));
                label.SetBinding(ProfileLabel.IsEmptyValueProperty, new Binding("IsEmptyValue"));
                label.SetDynamicResource(ProfileLabel.IsRequiredColorProperty, "RequiredPropertyColor");
                label.SetDynamicResource(ProfileLabel.IsReadOnlyColorProperty, "ReadOnlyPropertyColor");
                label.SetDynamicResource(ProfileLabel.DefaultColorProperty, "DefaulyPropertyColor");
                label.SetDynamicResource(ProfileLabel.InvalidColorProperty, "InvalidPropertyColor");

                var behavior = new RequiredFieldLabelBehavior();
                // The behavior binds to the label rather than to the item, so it reads the values
                // the label has already resolved. The colours are OneTime, but the four state
                // flags use the default mode and keep following the label.
                behavior.SetBinding(RequiredFieldLabelBehavior.IsRequiredColorProperty, new Binding("IsRequiredColor", BindingMode.OneTime, source: label));
                behavior.SetBinding(RequiredFieldLabelBehavior.IsReadOnlyColorProperty, new Binding("IsReadOnlyColor", BindingMode.OneTime, source: label));
                behavior.SetBinding(RequiredFieldLabelBehavior.DefaultColorProperty, new Binding("DefaultColor", BindingMode.OneTime, source: label));
                behavior.SetBinding(RequiredFieldLabelBehavior.InvalidColorProperty, new Binding("InvalidColor", BindingMode.OneTime, source: label));
                behavior.SetBinding(RequiredFieldLabelBehavior.IsRequiredProperty, new Binding("IsRequired", source: label));
                behavior.SetBinding(RequiredFieldLabelBehavior.ReadOnlyProperty, new Binding("ReadOnly", source: label));
                behavior.SetBinding(RequiredFieldLabelBehavior.IsValidProperty, new Binding("IsValid", source: label));
                behavior.SetBinding(RequiredFieldLabelBehavior.IsEmptyValueProperty, new Binding("IsEmptyValue", source: label));
                label.Behaviors.Add(behavior);
                stackLayout.Children.Add(label);

                var valueGrid = new Grid
                {
                    AutomationId = "EnumTemplateGrid2",
                    Margin = new Thickness(0, 10, 0, 10)
                };
                // InvertedBoolConverter turns ReadOnly true into IsEnabled false, so a read-only
                // field ignores taps. Because the binding is OneTime, a later change to ReadOnly
                // is not picked up.
                valueGrid.SetBinding(VisualElement.IsEnabledProperty, new Binding("ReadOnly", BindingMode.OneTime, new InvertedBoolConverter()));

                var tapGesture = new TapGestureRecognizer();
                // FindAncestorBindingContext walks up the tree to the first binding context of
                // type CommonProfileViewModel. The command therefore lives on the page's view
                // model, not on the item.
                tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, new Binding(
                    "StartChooseEnumCommand",
                    BindingMode.OneTime,
                    source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(CommonProfileViewModel))));
                // The "." path passes the item itself as the command parameter, which tells the
                // command which field was tapped.
                tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding(".", BindingMode.OneTime));
                valueGrid.GestureRecognizers.Add(tapGesture);

                var valueLabel = new Label { AutomationId = "EnumTemplateLabel1" };
                valueLabel.SetDynamicResource(VisualElement.StyleProperty, "16SpecificColorRegularLabelStyle");
                // OneWay with the nested path EnumValue.Name lets the shown text change after a
                // new value is chosen.
                valueLabel.SetBinding(Label.TextProperty, new Binding("EnumValue.Name", BindingMode.OneWay));
                // When the item is read-only, this trigger swaps the value text to the read-only
                // colour resource.
                valueLabel.Triggers.Add(new DataTrigger(typeof(Label))
                {
                    Binding = new Binding("ReadOnly", BindingMode.OneTime),
                    Value = "True",
                    Setters =
                    {
                        new Setter { Property = Label.TextColorProperty, Value = new DynamicResource("ReadOnlyPropertyColor") }
                    }
                });
                valueLabel.Triggers.Add(new DataTrigger(typeof(Label))
                {
                    Binding = new Binding("ReadOnly", BindingMode.OneTime),
                    Value = "False",
                    Setters =
                    {
                        new Setter { Property = VisualElement.StyleProperty, Value = new DynamicResource("InvalidPropertyColor") }
                    }
                });
                valueGrid.Children.Add(valueLabel);

                // The placeholder shares the value label's grid cell and starts at opacity 0, so
                // only one of the two is visible at a time.
                var placeholderLabel = new Label();
                placeholderLabel.SetDynamicResource(VisualElement.StyleProperty, "16CaptionColorRegularLabelStyle");
                placeholderLabel.Opacity = 0;
                placeholderLabel.Text = "Не указано";

                // The trigger enters when IsNotNullOrEmptyConverter yields False for EnumValue and
                // then fades the placeholder in over 150 ms. When a value arrives, the exit action
                // fades it back out.
                var emptyValueTrigger = new DataTrigger(typeof(Label))
                {
                    Binding = new Binding("EnumValue", BindingMode.OneWay, new IsNotNullOrEmptyConverter()),
                    Value = "False"
                };
                emptyValueTrigger.EnterActions.Add(new ViewOpacityAnimation { SourceOpacity = 0, TargetOpacity = 1, Duration = 150 });
                emptyValueTrigger.ExitActions.Add(new ViewOpacityAnimation { SourceOpacity = 1, TargetOpacity = 0, Duration = 150 });
                placeholderLabel.Triggers.Add(emptyValueTrigger);
                valueGrid.Children.Add(placeholderLabel);

                stackLayout.Children.Add(valueGrid);
                root.Children.Add(stackLayout);

                // Added to the root last, the overlay draws above the field in the same cell, and
                // its 0.5 opacity dims the content under it.
                var overlayGrid = new Grid();
                overlayGrid.SetDynamicResource(VisualElement.BackgroundColorProperty, "BackgroundColor");
                overlayGrid.Opacity = 0.5;
                overlayGrid.IsVisible = true;
                // Only when both conditions match is the overlay hidden and made
                // input-transparent, which lets taps reach the value grid. The fallback values
                // "false" and "true" satisfy both conditions, so a binding that fails to resolve
                // also removes the overlay.
                overlayGrid.Triggers.Add(new MultiTrigger(typeof(Grid))
                {
                    Conditions =
                    {
                        new BindingCondition
                        {
                            Binding = new Binding("IsUpdating") { FallbackValue = "false" },
                            Value = "false"
                        },
                        new BindingCondition
                        {
                            Binding = new Binding("Values.Count", converter: new IntToBoolConverter()) { FallbackValue = "true" },
                            Value = "true"
                        }
                    },
                    Setters =
                    {
                        new Setter { Property = VisualElement.IsVisibleProperty, Value = false },
                        new Setter { Property = VisualElement.InputTransparentProperty, Value = true }
                    }
                });

                var activityIndicator = new ActivityIndicator
                {
                    AutomationId = "SplashScreenControlTemplateActivityIndicator1",
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.Center,
                    HeightRequest = 30,
                    WidthRequest = 30
                };
                // The spinner runs and shows only while IsUpdating is true. A null or unresolved
                // value falls back to False, which keeps it stopped and hidden.
                activityIndicator.SetBinding(ActivityIndicator.IsRunningProperty, new Binding("IsUpdating") { TargetNullValue = "False", FallbackValue = "False" });
                activityIndicator.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsUpdating") { TargetNullValue = "False", FallbackValue = "False" });
                activityIndicator.SetDynamicResource(ActivityIndicator.ColorProperty, "ActivityIndicatorColor");
                activityIndicator.Scale = 1;
                overlayGrid.Children.Add(activityIndicator);

                root.Children.Add(overlayGrid);
                return root;
            }
        }
    }
}
