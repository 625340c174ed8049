/*
 * Sets up the feedback page: the constructors add toolbar actions that route to settings and
 * notifications, and can attach a supplied object as the binding context. A static helper builds a
 * data template for option items whose label swaps style between "Selected" and "Normal" visual
 * states.
 */
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace Loyalty.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FeedbackView : DisposableView
    {
        public FeedbackView()
        {
            InitializeComponent();

            // The route is built from the target view's type name with a leading "//", and
            // IRouteService is resolved anew on every tap rather than when the page is built.
            ToolbarItems.Add(new ToolbarItem("Settings", "toolbar_settings_ic.png", () => ServiceLocator.ResolveSC<IRouteService>().NavigateAsync($"//{nameof(SettingsView)}")));
            // Secondary order puts this item in the overflow menu instead of the main toolbar.
            ToolbarItems.Add(new ToolbarItem("Notifications", "toolbar_notifications_ic.png", () => ServiceLocator.ResolveSC<IRouteService>().NavigateAsync($"//{nameof(NotificationsView)}"), ToolbarItemOrder.Secondary));
            
            // Set the title property to the name of the class, makes locating the class if you have multiple VMs open easier.
            VmTitle = this.GetType().Name;
        }
        /// <summary>
        /// Chains to the parameterless constructor first, so the toolbar items and title exist
        /// before the binding context is set.
        /// </summary>
        public FeedbackView(object vm) : this ()
        {
            this.BindingContext = vm;
        }

        private static DataTemplate CreateOptionItemTemplate()
        {
            return new DataTemplate(() =>
            {
                var label = new Label
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    HorizontalTextAlignment = TextAlignment.Center
                };
                label.SetDynamicResource(VisualElement.StyleProperty, "18SpecificColorRegularLabelStyle");
                // Binding to "." shows the item itself, so each option displays its own string
                // conversion.
                label.SetBinding(Label.TextProperty, new Binding("."));

                var selectedState = new VisualState
                {
                    Name = "Selected",
                    TargetType = typeof(Label)
                };
                // Each state replaces the whole style. Both resources are looked up dynamically,
                // so later changes to them still apply.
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

                // Selectable lists send items to the "Selected" and "Normal" states when selection
                // changes, so renaming them stops the style switch.
                VisualStateManager.SetVisualStateGroups(label, new VisualStateGroupList { commonStateGroup });

                // The factory runs for each item it renders, so every item gets its own label and
                // state group.
                return label;
            });
        }
    }
}
