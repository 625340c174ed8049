/*
 * Builds in code the visual tree for the profile screen's date chooser: a flyout that cannot be
 * dragged and snaps down, holding a close icon, a title, a date picker and an apply button. The
 * flyout takes the ChooseDateViewModel property of its inherited context as its own binding
 * context. Its visibility is two-way bound to IsDatePickerVisible on the element named "View",
 * found through root, and its show and hide events go to handlers on root. The picker's date
 * limits come from the nearest ancestor context of type CommonProfileViewModel. The apply button
 * hands the picker's current date to SelectCommand.
 */
using System.Collections.Generic;
using Loyalty.Mobile.ViewModels.Profile;
using Loyalty.Mobile.Views.Enums;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Loyalty.Mobile.Views {
    public partial class ProfileView : DisposableView {
        
        private sealed partial class DateChooserTemplateFactory {
            
            /// <summary>
            /// Each call creates a fresh, independent set of controls and returns the flyout as the
            /// root of the template, so nothing is shared between instances.
            /// </summary>
            internal object LoadDataTemplate() {
                var dateChooser = new DraggableView();
                var contentLayout = new StackLayout();
                var closeLayout = new StackLayout();
                var closeImage = new Image();
                var titleLabel = new Label();
                var modernDatePicker = new ModernDatePicker();
                var applyDateActionButton = new ActionButton();

                // The name scope is attached to the flyout so that name lookups within this tree
                // resolve the picker and the button. StyleId is filled only while it is still
                // null, so a value that is already set is kept.
                INameScope nameScope = new NameScope();
                NameScope.SetNameScope(dateChooser, nameScope);
                nameScope.RegisterName("ModernDatePicker", modernDatePicker);
                if (modernDatePicker.StyleId == null) {
                    modernDatePicker.StyleId = "ModernDatePicker";
                }
                nameScope.RegisterName("ApplyDateActionButton", applyDateActionButton);
                if (applyDateActionButton.StyleId == null) {
                    applyDateActionButton.StyleId = "ApplyDateActionButton";
                }

                dateChooser.SetValue(DraggableView.IsDragEnabledProperty, false);
                dateChooser.SetValue(FlyoutView.SnapTypeProperty, SnapType.Down);
                dateChooser.SetBinding(BindableObject.BindingContextProperty, new Binding("ChooseDateViewModel", BindingMode.OneWay));
                // This binding names an explicit source because the line above replaces the
                // flyout's context with ChooseDateViewModel. Two-way mode lets a visibility change
                // made by the flyout itself flow back to IsDatePickerVisible.
                dateChooser.SetBinding(FlyoutView.ShouldBeVisibleProperty, new Binding("IsDatePickerVisible", BindingMode.TwoWay, source: root.FindByName<object>("View")));
                dateChooser.OnShow += root.DraggableDateChooser_OnShow;
                dateChooser.OnHide += root.DraggableDateChooser_OnHide;

                contentLayout.AutomationId = "CustomDateChooserStackLayout1";

                closeLayout.HorizontalOptions = LayoutOptions.End;
                closeLayout.VerticalOptions = LayoutOptions.CenterAndExpand;
                // A tap anywhere in the close layout runs CancelCommand. The image is
                // input-transparent, so taps on the icon pass through to this recognizer instead
                // of stopping at the image.
                var closeTapGesture = new TapGestureRecognizer();
                closeTapGesture.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("CancelCommand", BindingMode.OneTime));
                closeLayout.GestureRecognizers.Add(closeTapGesture);

                closeImage.AutomationId = "BuysHistoryViewImage1";
                closeImage.WidthRequest = 20.0;
                closeImage.HeightRequest = 20.0;
                closeImage.HorizontalOptions = LayoutOptions.Center;
                closeImage.VerticalOptions = LayoutOptions.Center;
                closeImage.InputTransparent = true;
                // On iOS the icon is loaded from a path under Images, while on Android it is
                // loaded by its bare file name.
                var closeImageSource = new OnPlatform<FileImageSource>();
                closeImageSource.Platforms.Add(new On { Platform = new List<string> { "iOS" }, Value = "Images/close_black.png" });
                closeImageSource.Platforms.Add(new On { Platform = new List<string> { "Android" }, Value = "close_black.png" });
                closeImage.Source = closeImageSource;
                closeLayout.Children.Add(closeImage);
                contentLayout.Children.Add(closeLayout);

                titleLabel.SetDynamicResource(VisualElement.StyleProperty, "20SpecificColorRegularLabelStyle");
                titleLabel.SetBinding(Label.TextProperty, new Binding("Title", BindingMode.OneWay));
                titleLabel.VerticalOptions = LayoutOptions.Center;
                titleLabel.HorizontalOptions = LayoutOptions.Center;
                titleLabel.HorizontalTextAlignment = TextAlignment.Center;
                contentLayout.Children.Add(titleLabel);

                modernDatePicker.Margin = new Thickness(0.0, 15.0, 0.0, 0.0);
                // A relative source searches up the element tree for an ancestor whose binding
                // context is a CommonProfileViewModel, since this tree's own context is the
                // chooser's view model. OneTime reads the limit once, when the binding is applied.
                modernDatePicker.SetBinding(ModernDatePicker.MinDateProperty, new Binding("MinDateTime", BindingMode.OneTime,
                    source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(CommonProfileViewModel))));
                modernDatePicker.SetBinding(ModernDatePicker.MaxDateProperty, new Binding("MaxDateTime", BindingMode.OneTime,
                    source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(CommonProfileViewModel))));
                // Because this binding is two-way, picking a date updates the view model, and a
                // date set in the view model moves the picker.
                modernDatePicker.SetBinding(ModernDatePicker.SelectedDateProperty, new Binding("SelectedDate", BindingMode.TwoWay));
                modernDatePicker.SetDynamicResource(ModernDatePicker.MainColorProperty, "BackgroundColor");
                contentLayout.Children.Add(modernDatePicker);

                applyDateActionButton.Margin = new Thickness(0.0, 15.0, 0.0, 0.0);
                applyDateActionButton.SetBinding(ActionButton.CaptionProperty, new Binding("ApplyButtonCaption", BindingMode.OneTime));
                applyDateActionButton.SetBinding(ActionButton.CommandProperty, new Binding("SelectCommand", BindingMode.OneTime));
                // The parameter is bound to the picker itself rather than to the view model, so
                // SelectCommand receives the date the picker shows at the moment of the tap.
                applyDateActionButton.SetBinding(ActionButton.CommandParameterProperty, new Binding("SelectedDate", BindingMode.OneWay, source: modernDatePicker));
                applyDateActionButton.SetValue(ActionButton.IsActiveProperty, true);
                contentLayout.Children.Add(applyDateActionButton);

                dateChooser.Content = contentLayout;
                return dateChooser;
            }
        }
    }
}
