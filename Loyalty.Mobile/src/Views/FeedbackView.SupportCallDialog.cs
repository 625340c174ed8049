/*
 * Builds the support-call dialog in code: a header, a centered description and an underlined,
 * tappable phone number are stacked inside a draggable view that snaps downward. Header and
 * description text come from translation bindings, and the phone number comes from a plain
 * binding. Tapping the number raises SupportCallDialog_Tapped. The dialog's visibility is two-way
 * bound to IsSupportCallDialogVisible on the element named "View", so changes on either side reach
 * the other.
 */
using System;
using Loyalty.Mobile.ViewModels;
using Loyalty.Mobile.Views.Actions;
using Loyalty.Mobile.Views.Enums;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Loyalty.Mobile.Views
{
    public partial class FeedbackView : DisposableView
    {

        private object CreateSupportCallDialog()
        {
            var headerLabel = new Label
            {
                HorizontalOptions = LayoutOptions.Center
            };
            headerLabel.SetDynamicResource(VisualElement.StyleProperty, "20SpecificColorRegularLabelStyle");
            headerLabel.SetBinding(Label.TextProperty, Translate("SupportCallDialogHeader"));

            var descriptionLabel = new Label
            {
                HorizontalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Center
            };
            descriptionLabel.SetDynamicResource(VisualElement.StyleProperty, "16CaptionColorRegularLabelStyle");
            descriptionLabel.SetBinding(Label.TextProperty, Translate("SupportCallDialogDescription"));

            var phoneLabel = new Label
            {
                AutomationId = "SupportCallTappableLabel",
                HorizontalOptions = LayoutOptions.Center,
                Margin = new Thickness(0, 20),
                TextDecorations = TextDecorations.Underline
            };
            phoneLabel.SetDynamicResource(VisualElement.StyleProperty, "20SpecificColorRegularLabelStyle");
            // This binding has no explicit source, so it resolves SupportPhoneNumber against
            // whatever BindingContext the dialog inherits.
            phoneLabel.SetBinding(Label.TextProperty, new Binding("SupportPhoneNumber"));
            var phoneTap = new TapGestureRecognizer();
            phoneTap.Tapped += SupportCallDialog_Tapped;
            phoneLabel.GestureRecognizers.Add(phoneTap);

            var closeSignStackLayout = new StackLayout();
            closeSignStackLayout.Children.Add(headerLabel);
            closeSignStackLayout.Children.Add(descriptionLabel);
            closeSignStackLayout.Children.Add(phoneLabel);

            var dialog = new DraggableView();
            dialog.SetValue(DraggableView.IsDragEnabledProperty, true);
            dialog.SetValue(FlyoutView.SnapTypeProperty, SnapType.Down);
            // TwoWay lets the dialog write its own visibility changes back to the view model
            // property, not only read them.
            dialog.SetBinding(FlyoutView.ShouldBeVisibleProperty,
                new Binding("IsSupportCallDialogVisible", BindingMode.TwoWay, source: this.FindByName<object>("View")));
            dialog.SetValue(ContentView.ContentProperty, closeSignStackLayout);

            return dialog;
        }

        private static BindingBase Translate(string key)
        {
            // The cast to the generic interface yields a BindingBase that SetBinding accepts, and
            // the extension gets no service provider.
            return ((IMarkupExtension<BindingBase>)new TranslateExtension { Text = key }).ProvideValue(null);
        }

    }
}
