/*
 * Builds, in code, the bottom panel for picking a date range in the purchase history screen and
 * returns it as the root of a data template. A draggable, downward-snapping container gets its own
 * name scope and has its visibility tied two-way to an ancestor element named "View", so the
 * panel's open state and that element's IsDateRangeVisible stay in sync. Inside, a title, a "From"
 * row and a "To" row split by a thin rule, and an apply button are stacked vertically. Every other
 * binding has no explicit source, so it resolves against the binding context the draggable view
 * receives from the template host.
 */
using System.Collections.Generic;
using Loyalty.Mobile.Views.Converters;
using Loyalty.Mobile.Views.Enums;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace Loyalty.Mobile.Views
{
    public partial class BuysHistoryView : DisposableView
    {
        private sealed partial class DateRangeTemplateFactory
        {
            /// <summary>
            /// Builds a new view tree on every call, so each realised template gets its own
            /// controls and name scope.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var draggableView = new DraggableView { IsDragEnabled = true, SnapType = SnapType.Down };
                // The scope must be attached to the root before names are registered in it further
                // down.
                INameScope nameScope = new NameScope();
                NameScope.SetNameScope(draggableView, nameScope);

                // Walks the candidates in parentValues order and takes the first one whose name
                // scope holds an element named "View"; later matches are ignored.
                object view = null;
                foreach (var parent in parentValues)
                {
                    if (parent is BindableObject bindable && NameScope.GetNameScope(bindable)?.FindByName("View") is object found)
                    {
                        view = found;
                        break;
                    }
                }
                // If no "View" was found, view stays null and the binding falls back to the
                // draggable view's own binding context. TwoWay means dragging the panel shut
                // writes false back to IsDateRangeVisible.
                draggableView.SetBinding(FlyoutView.ShouldBeVisibleProperty, new Binding("IsDateRangeVisible", BindingMode.TwoWay, source: view));

                var titleLabel = new Label
                {
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.Center,
                    HorizontalTextAlignment = TextAlignment.Center
                };
                titleLabel.SetDynamicResource(VisualElement.StyleProperty, "20SpecificColorRegularLabelStyle");
                titleLabel.SetBinding(Label.TextProperty, new Binding("ChooseDateRange", BindingMode.OneWay));

                var startRow = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Padding = new Thickness(0d, 20d)
                };
                var startTap = new TapGestureRecognizer();
                // OneTime reads the command once when the binding context is set; replacing the
                // command object on the context later will not reach this tap.
                startTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("SetStartDateCommand", BindingMode.OneTime));
                // The tap sits on the whole row, so touching the caption, the date or the icon all
                // start picking the start date.
                startRow.GestureRecognizers.Add(startTap);

                var startCaption = new Label
                {
                    VerticalOptions = LayoutOptions.Center,
                    LineBreakMode = LineBreakMode.NoWrap,
                    WidthRequest = 40d,
                    HorizontalOptions = LayoutOptions.Start,
                    HorizontalTextAlignment = TextAlignment.Start
                };
                Grid.SetColumn(startCaption, 0);
                startCaption.SetDynamicResource(VisualElement.StyleProperty, "20CaptionColorRegularLabelStyle");
                // The translate extension is evaluated by hand with no service provider, and the
                // binding it returns sets the localized caption text.
                startCaption.SetBinding(Label.TextProperty, ((IMarkupExtension<BindingBase>)new TranslateExtension { Text = "From" }).ProvideValue(null));
                startRow.Children.Add(startCaption);

                var startDate = new Label
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    HorizontalTextAlignment = TextAlignment.Center
                };
                startDate.SetDynamicResource(VisualElement.StyleProperty, "18SpecificColorRegularLabelStyle");
                // OneWay with the converter, so each change to StartDate on the context reformats
                // this label, while the label never writes back.
                startDate.SetBinding(Label.TextProperty, new Binding("StartDate", BindingMode.OneWay, new DateToStringConverter()));
                startRow.Children.Add(startDate);

                var startCalendar = new OnPlatform<FileImageSource>();
                // iOS loads the icon from an Images folder path and Android by bare resource name;
                // the cast below picks the value for the platform the app is running on.
                startCalendar.Platforms.Add(new On { Platform = new List<string>(1) { Device.iOS }, Value = "Images/calendar.png" });
                startCalendar.Platforms.Add(new On { Platform = new List<string>(1) { Device.Android }, Value = "calendar.png" });
                var startImage = new Image
                {
                    WidthRequest = 20d,
                    HeightRequest = 20d,
                    HorizontalOptions = LayoutOptions.End,
                    VerticalOptions = LayoutOptions.Center,
                    Margin = new Thickness(0d, 0d, 5d, 0d),
                    InputTransparent = true
                };
                startImage.SetValue(Image.SourceProperty, (FileImageSource)startCalendar);
                startRow.Children.Add(startImage);

                var separator = new BoxView
                {
                    HeightRequest = 0.5d,
                    HorizontalOptions = LayoutOptions.Fill,
                    Margin = new Thickness(20d, 0d)
                };
                // A dynamic resource keeps the rule's color in step when the app's resource
                // dictionary changes at runtime.
                separator.SetDynamicResource(VisualElement.BackgroundColorProperty, "FrameBorderColor");

                var endRow = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Padding = new Thickness(0d, 20d)
                };
                var endTap = new TapGestureRecognizer();
                // Same arrangement as the start row, but the tap runs SetEndDateCommand and the
                // labels show "To" and EndDate.
                endTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("SetEndDateCommand", BindingMode.OneTime));
                endRow.GestureRecognizers.Add(endTap);

                var endCaption = new Label
                {
                    VerticalOptions = LayoutOptions.Center,
                    LineBreakMode = LineBreakMode.NoWrap,
                    WidthRequest = 40d,
                    HorizontalOptions = LayoutOptions.Start,
                    HorizontalTextAlignment = TextAlignment.Start
                };
                Grid.SetColumn(endCaption, 0);
                endCaption.SetDynamicResource(VisualElement.StyleProperty, "20CaptionColorRegularLabelStyle");
                endCaption.SetBinding(Label.TextProperty, ((IMarkupExtension<BindingBase>)new TranslateExtension { Text = "To" }).ProvideValue(null));
                endRow.Children.Add(endCaption);

                var endDate = new Label
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    HorizontalTextAlignment = TextAlignment.Center
                };
                endDate.SetDynamicResource(VisualElement.StyleProperty, "18SpecificColorRegularLabelStyle");
                endDate.SetBinding(Label.TextProperty, new Binding("EndDate", BindingMode.OneWay, new DateToStringConverter()));
                endRow.Children.Add(endDate);

                var endCalendar = new OnPlatform<FileImageSource>();
                endCalendar.Platforms.Add(new On { Platform = new List<string>(1) { Device.iOS }, Value = "Images/calendar.png" });
                endCalendar.Platforms.Add(new On { Platform = new List<string>(1) { Device.Android }, Value = "calendar.png" });
                var endImage = new Image
                {
                    WidthRequest = 20d,
                    HeightRequest = 20d,
                    HorizontalOptions = LayoutOptions.End,
                    VerticalOptions = LayoutOptions.Center,
                    Margin = new Thickness(0d, 0d, 5d, 0d),
                    InputTransparent = true
                };
                endImage.SetValue(Image.SourceProperty, (FileImageSource)endCalendar);
                endRow.Children.Add(endImage);

                // Zero spacing keeps the rule flush between the two rows; the rows' own 20-unit
                // vertical padding supplies the gap.
                var dateRange = new StackLayout
                {
                    Orientation = StackOrientation.Vertical,
                    Spacing = 0d,
                    Margin = new Thickness(0d, 15d, 0d, 0d),
                    HorizontalOptions = LayoutOptions.FillAndExpand
                };
                dateRange.Children.Add(startRow);
                dateRange.Children.Add(separator);
                dateRange.Children.Add(endRow);

                var applyButton = new ActionButton { Margin = new Thickness(0d, 15d, 0d, 0d) };
                // The name is registered in the panel's own scope, so a lookup for it from this
                // tree finds this instance and not one from another realised template.
                nameScope.RegisterName("ApplyDateRangeActionButton", applyButton);
                // A StyleId that is already set is left as is; otherwise it takes the same name as
                // the registration.
                if (applyButton.StyleId == null)
                {
                    applyButton.StyleId = "ApplyDateRangeActionButton";
                }
                applyButton.SetBinding(ActionButton.CaptionProperty, new Binding("ApplyButtonCaption", BindingMode.OneTime));
                applyButton.SetBinding(ActionButton.CommandProperty, new Binding("Command", BindingMode.OneTime));
                // IsActive follows CanExecute one way, so the button's look tracks the context's
                // flag, while Command is read only once.
                applyButton.SetBinding(ActionButton.IsActiveProperty, new Binding("CanExecute", BindingMode.OneWay));

                var content = new StackLayout { Spacing = 10d };
                content.Children.Add(titleLabel);
                content.Children.Add(dateRange);
                content.Children.Add(applyButton);

                // The finished stack becomes the draggable view's single child, and the draggable
                // view is what the template hands back.
                draggableView.Content = content;
                return draggableView;
            }
        }
    }
}
