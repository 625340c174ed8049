/*
 * Builds list item views in code for the profile screen. One template turns a delete-account view
 * model into a tappable row with a caption. The other builds a centered name label whose font
 * switches between regular and bold through its visual states, using a font value picked per
 * platform.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using Shiny.Notifications;
using Loyalty.Mobile.Enums;
using Loyalty.Mobile.ViewModels.Profile;

namespace Loyalty.Mobile.Views
{
    public partial class ProfileView : DisposableView
    {
        private static DataTemplate CreateDeleteAccountTemplate()
        {
            // The factory runs for each realized item, so every row gets its own grid, gesture and
            // label, all bound against that item's BindingContext.
            return new DataTemplate(() =>
            {
                var grid = new Grid
                {
                    AutomationId = "DeleteAccountTemplateGrid1"
                };

                // The recognizer sits on the whole grid, so a tap anywhere in the row runs the
                // item's Command.
                var tapGesture = new TapGestureRecognizer();
                tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, nameof(DeleteAccountPropertyViewModel.Command), BindingMode.OneWay);
                grid.GestureRecognizers.Add(tapGesture);

                var captionLabel = new Label
                {
                    AutomationId = "DeleteAccountTemplateLabel1",
                    HorizontalOptions = LayoutOptions.Start,
                    Margin = new Thickness(20, 5, 20, 5)
                };
                // OneTime binding: the caption is read once, and later changes on the view model
                // do not reach the label.
                captionLabel.SetBinding(Label.TextProperty, nameof(DeleteAccountPropertyViewModel.Caption), BindingMode.OneTime);
                // A dynamic resource is resolved by key at runtime and follows changes to that
                // resource.
                captionLabel.SetDynamicResource(StyleProperty, "16ReferenceColorRegularLabelStyle");

                grid.Children.Add(captionLabel);
                return grid;
            });
        }

        private static DataTemplate CreateItemTemplate()
        {
            return new DataTemplate(() =>
            {
                var nameLabel = new Label
                {
                    AutomationId = "ItemTemplateLabel1",
                    HorizontalOptions = LayoutOptions.Center,
                    Margin = new Thickness(20, 10)
                };
                nameLabel.SetDynamicResource(StyleProperty, "16SpecificColorRegularLabelStyle");
                // Bound by path string, so any item type exposing Name works.
                nameLabel.SetBinding(Label.TextProperty, "Name");

                // Only the font family differs between states, so the dynamic style still supplies
                // size and color.
                var commonGroup = new VisualStateGroup { Name = "Common" };

                var normalState = new VisualState { Name = "Normal" };
                normalState.Setters.Add(new Setter
                {
                    Property = Label.FontFamilyProperty,
                    Value = GetPlatformFont("MainFont-Regular", "MainFont-Regular.ttf#MainFont-Regular")
                });
                commonGroup.States.Add(normalState);

                var selectedState = new VisualState { Name = "Selected" };
                selectedState.Setters.Add(new Setter
                {
                    Property = Label.FontFamilyProperty,
                    Value = GetPlatformFont("MainFont-Bold", "MainFont-Bold.ttf#MainFont-Bold")
                });
                commonGroup.States.Add(selectedState);

                VisualStateManager.GetVisualStateGroups(nameLabel).Add(commonGroup);
                return nameLabel;
            });
        }

        /// <summary>
        /// On iOS this returns the first argument and on Android the second, "file#family" form;
        /// any other platform gets null.
        /// </summary>
        private static string GetPlatformFont(string iosFont, string androidFont)
        {
            switch (Device.RuntimePlatform)
            {
                case Device.iOS:
                    return iosFont;
                case Device.Android:
                    return androidFont;
                default:
                    return null;
            }
        }
    }
}
