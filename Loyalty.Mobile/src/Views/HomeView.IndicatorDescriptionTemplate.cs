/*
 * Builds the row template for an indicator list, where each item becomes a stack layout wrapping a
 * three-column grid: icon, one-line description, then a value followed by its unit. The item is
 * the binding context for each row. Icon and Description bind once, while IsVisible, Value and
 * Unit bind one-way so later changes to them can reach the row. Label styles are dynamic resources
 * looked up by key.
 */
using Xamarin.Forms;

namespace Loyalty.Mobile.Views
{
    public partial class HomeView : ContentView
    {
        private static DataTemplate CreateIndicatorDescriptionItemTemplate()
        {
            // The factory lambda runs once for each rendered item, so every row gets its own
            // controls and none are shared between items.
            return new DataTemplate(() =>
            {
                var stackLayout = new StackLayout
                {
                    AutomationId = "IndicatorDescriptionItemTemplateStackLayout1",
                    Padding = new Thickness(0)
                };
                // Visibility is bound on the outermost element, so a hidden item hides its whole
                // row, including the grid's margin.
                stackLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsVisible", BindingMode.OneWay));

                // The Star middle column takes whatever width the Auto icon and value columns
                // leave. A long description is what gets squeezed and tail-truncated, while the
                // value keeps its full width.
                var grid = new Grid
                {
                    AutomationId = "IndicatorDescriptionItemTemplateGrid1",
                    Margin = new Thickness(20, 5),
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = GridLength.Auto },
                        new ColumnDefinition { Width = GridLength.Star },
                        new ColumnDefinition { Width = GridLength.Auto }
                    }
                };

                var icon = new Image
                {
                    AutomationId = "IndicatorDescriptionItemTemplateImage1",
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.Start,
                    WidthRequest = 25,
                    HeightRequest = 25
                };
                Grid.SetColumn(icon, 0);
                // OneTime reads Icon only when the binding context is set, so a later change to
                // Icon on the same item is not shown.
                icon.SetBinding(Image.SourceProperty, new Binding("Icon", BindingMode.OneTime));
                grid.Children.Add(icon);

                var descriptionLabel = new Label
                {
                    AutomationId = "IndicatorDescriptionItemTemplateLabel1",
                    Margin = new Thickness(10, 0, 0, 0),
                    MaxLines = 1,
                    LineBreakMode = LineBreakMode.TailTruncation,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    VerticalTextAlignment = TextAlignment.Center
                };
                Grid.SetColumn(descriptionLabel, 1);
                // A dynamic resource is resolved by key from the resource lookup and reapplied if
                // that resource is replaced. If the key is not found, no style is applied.
                descriptionLabel.SetDynamicResource(VisualElement.StyleProperty, "16IndicatorItemTitleColorRegularLabelStyle");
                descriptionLabel.SetBinding(Label.TextProperty, new Binding("Description", BindingMode.OneTime));
                grid.Children.Add(descriptionLabel);

                // The inner grid keeps the value and unit together inside the outer grid's single
                // Auto column. The value fills its Star column, and the unit sits right after it.
                var valueGrid = new Grid
                {
                    AutomationId = "IndicatorDescriptionItemTemplateGrid2",
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = GridLength.Star },
                        new ColumnDefinition { Width = GridLength.Auto }
                    }
                };
                Grid.SetColumn(valueGrid, 2);

                var valueLabel = new Label
                {
                    AutomationId = "IndicatorDescriptionItemTemplateLabel2",
                    StyleId = "ValueLabel",
                    MaxLines = 1,
                    HorizontalTextAlignment = TextAlignment.End,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    VerticalTextAlignment = TextAlignment.Center
                };
                Grid.SetColumn(valueLabel, 0);
                valueLabel.SetDynamicResource(VisualElement.StyleProperty, "18SpecificColorBoldLabelStyle");
                // Value and Unit bind one-way, unlike the description, so updated numbers can show
                // without rebuilding the row.
                valueLabel.SetBinding(Label.TextProperty, new Binding("Value", BindingMode.OneWay));
                valueGrid.Children.Add(valueLabel);

                var unitLabel = new Label
                {
                    AutomationId = "IndicatorDescriptionItemTemplateLabel3",
                    MaxLines = 1,
                    HorizontalTextAlignment = TextAlignment.End,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    VerticalTextAlignment = TextAlignment.Center
                };
                Grid.SetColumn(unitLabel, 1);
                unitLabel.SetDynamicResource(VisualElement.StyleProperty, "18SpecificColorBoldLabelStyle");
                unitLabel.SetBinding(Label.TextProperty, new Binding("Unit", BindingMode.OneWay));
                valueGrid.Children.Add(unitLabel);

                grid.Children.Add(valueGrid);
                stackLayout.Children.Add(grid);
                return stackLayout;
            });
        }
    }
}
