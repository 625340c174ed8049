/*
 * Builds the buys-history date chooser in code: a caption label, a date picker and an apply button
 * stacked inside a draggable flyout. The flyout snaps downward, and its visibility is bound two
 * ways to IsDateChooserVisible on the element named "View". The apply button invokes
 * ApproveDateCommand and passes the picker's own SelectedDate as the parameter. The picker and the
 * button are registered in a name scope attached to the flyout, so they can be found by those
 * names.
 */
using Loyalty.Mobile.Views.Enums;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace Loyalty.Mobile.Views
{
    public partial class BuysHistoryView : DisposableView
    {
        private View CreateDateChooser()
        {
            var chooseDateLabel = new Label
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Center
            };
            chooseDateLabel.SetDynamicResource(VisualElement.StyleProperty, "20SpecificColorRegularLabelStyle");
            // The caption comes from the "ChooseDate" translation key; ProvideValue is given no
            // service provider.
            chooseDateLabel.SetBinding(Label.TextProperty, ((IMarkupExtension<BindingBase>)new TranslateExtension { Text = "ChooseDate" }).ProvideValue(null));

            var modernDatePicker = new ModernDatePicker
            {
                StyleId = "ModernDatePicker",
                Margin = new Thickness(0, 15, 0, 0)
            };
            // OneTime bindings read MinDate and MaxDate once from the binding context, so later
            // changes to them are not picked up.
            modernDatePicker.SetBinding(ModernDatePicker.MinDateProperty, new Binding("MinDate", BindingMode.OneTime));
            modernDatePicker.SetBinding(ModernDatePicker.MaxDateProperty, new Binding("MaxDate", BindingMode.OneTime));
            // TwoWay keeps the picker and the view model's SelectedDate in step in both
            // directions.
            modernDatePicker.SetBinding(ModernDatePicker.SelectedDateProperty, new Binding("SelectedDate", BindingMode.TwoWay));
            modernDatePicker.SetDynamicResource(ModernDatePicker.MainColorProperty, "BackgroundColor");

            var applyDateActionButton = new ActionButton
            {
                StyleId = "ApplyDateActionButton",
                Margin = new Thickness(0, 15, 0, 0)
            };
            applyDateActionButton.SetBinding(ActionButton.CaptionProperty, new Binding("ApplyButtonCaption", BindingMode.OneTime));
            applyDateActionButton.SetBinding(ActionButton.CommandProperty, new Binding("ApproveDateCommand", BindingMode.OneTime));
            // The source is the picker itself, not the binding context, so the command receives
            // whatever date is currently shown.
            applyDateActionButton.SetBinding(ActionButton.CommandParameterProperty, new Binding("SelectedDate", BindingMode.OneWay, source: modernDatePicker));
            applyDateActionButton.SetValue(ActionButton.IsActiveProperty, true);

            var dateChooserLayout = new StackLayout
            {
                AutomationId = "CustomDateChooserStackLayout1"
            };
            dateChooserLayout.Children.Add(chooseDateLabel);
            dateChooserLayout.Children.Add(modernDatePicker);
            dateChooserLayout.Children.Add(applyDateActionButton);

            var draggableDateChooser = new DraggableView();

            // A fresh scope on the flyout makes the two names below resolvable from within it.
            var nameScope = new NameScope();
            NameScope.SetNameScope(draggableDateChooser, nameScope);
            ((INameScope)nameScope).RegisterName("ModernDatePicker", modernDatePicker);
            ((INameScope)nameScope).RegisterName("ApplyDateActionButton", applyDateActionButton);

            draggableDateChooser.SetValue(DraggableView.IsDragEnabledProperty, true);
            draggableDateChooser.SetValue(FlyoutView.SnapTypeProperty, SnapType.Down);
            // FindByName runs once, when this method is called, so the element named "View" must
            // be findable at that point for the binding to have a source.
            draggableDateChooser.SetBinding(FlyoutView.ShouldBeVisibleProperty, new Binding("IsDateChooserVisible", BindingMode.TwoWay, source: this.FindByName("View")));
            draggableDateChooser.OnShow += this.DraggableDateChooser_OnShow;
            draggableDateChooser.OnHide += this.DraggableView_OnHide;
            draggableDateChooser.SetValue(ContentView.ContentProperty, dateChooserLayout);

            return draggableDateChooser;
        }
    }
}
