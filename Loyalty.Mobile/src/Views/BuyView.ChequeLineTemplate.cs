/*
 * Builds the item template for CollectionViewItems in code rather than XAML. Each cheque line gets
 * a three-column grid with its name, quantity and amount, and below that a row with a rating view
 * and a struck-through gross amount. A tap anywhere on the item calls StartEvaluateCommand on the
 * nearest ancestor whose binding context is a ChequeViewModel, and the line item itself is passed
 * as the parameter. The inner layouts are marked InputTransparent so that taps reach the
 * container's recognizer.
 */
using Loyalty.Mobile.ViewModels.Buys;
using Loyalty.Mobile.Views.Converters;
using Xamarin.CommunityToolkit.Converters;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Loyalty.Mobile.Views
{
    public partial class BuyView : DisposableView
    {
        /// <summary>
        /// Assigning ItemTemplate replaces any template set earlier, so calling this again rebuilds
        /// the layout for items created afterwards.
        /// </summary>
        private void InitializeChequeLineTemplate()
        {
            // The factory runs for each item the collection creates, so every item gets its own
            // controls and converter instances. Paths below resolve against that item's binding
            // context.
            CollectionViewItems.ItemTemplate = new DataTemplate(() =>
            {
                var container = new StackLayout
                {
                    AutomationId = "PurchaseDataTemplateStackLayout1",
                    Orientation = StackOrientation.Vertical,
                    Spacing = 10,
                };

                var tapGestureRecognizer = new TapGestureRecognizer();
                // FindAncestorBindingContext walks up the visual tree to the first BindingContext
                // of type ChequeViewModel, so the command comes from the page-level model and not
                // from the line. Because the binding is OneTime, a command replaced later is not
                // picked up.
                tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandProperty, new Binding { Source = new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(ChequeViewModel)), Path = "StartEvaluateCommand", Mode = BindingMode.OneTime });
                // The path "." passes the bound line object itself to the command.
                tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding { Mode = BindingMode.OneTime, Path = "." });
                container.GestureRecognizers.Add(tapGestureRecognizer);

                // InputTransparent keeps this grid from taking taps meant for the container. The
                // three default column definitions are star-sized, so the columns share the width
                // equally.
                var grid = new Grid
                {
                    AutomationId = "PurchaseDataTemplateGridOne",
                    InputTransparent = true,
                    ColumnSpacing = 10,
                    ColumnDefinitions = new ColumnDefinitionCollection
                    {
                        new ColumnDefinition(),
                        new ColumnDefinition(),
                        new ColumnDefinition(),
                    }
                };

                var name = new Label
                {
                    AutomationId = "PurchaseDataTemplateLabel1",
                    LineBreakMode = LineBreakMode.WordWrap,
                    HorizontalOptions = LayoutOptions.Start,
                    VerticalOptions = LayoutOptions.Start,
                    VerticalTextAlignment = TextAlignment.Start,
                };
                Grid.SetColumn(name, 0);
                // OneTime bindings read the value once, so later changes to Name do not refresh
                // the label.
                name.SetBinding(Label.TextProperty, new Binding { Mode = BindingMode.OneTime, Path = "Name", Converter = new StringToUpperCaseConverter() });
                name.SetDynamicResource(VisualElement.StyleProperty, "14CaptionColorRegularLabelStyle");
                grid.Children.Add(name);

                var quantity = new Label
                {
                    AutomationId = "PurchaseDataTemplateLabel2",
                    MaxLines = 1,
                    LineBreakMode = LineBreakMode.TailTruncation,
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                    VerticalOptions = LayoutOptions.Start,
                    VerticalTextAlignment = TextAlignment.Start,
                };
                Grid.SetColumn(quantity, 1);
                quantity.SetBinding(Label.TextProperty, new Binding { Mode = BindingMode.OneTime, Path = "Quantity", Converter = new StringToUpperCaseConverter(), StringFormat = "{0:0.###}" });
                quantity.SetDynamicResource(VisualElement.StyleProperty, "14CaptionColorRegularLabelStyle");
                grid.Children.Add(quantity);

                var amount = new Label
                {
                    AutomationId = "PurchaseDataTemplateLabel3",
                    MaxLines = 1,
                    LineBreakMode = LineBreakMode.TailTruncation,
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                    VerticalOptions = LayoutOptions.Start,
                    VerticalTextAlignment = TextAlignment.Start,
                };
                Grid.SetColumn(amount, 2);
                // The N format adds group separators and uses the culture's default of two
                // decimals, so 1234.5 shows as "1,234.50" under en-US.
                amount.SetBinding(Label.TextProperty, new Binding { Mode = BindingMode.OneTime, Path = "Amount", StringFormat = "{0:N}" });
                amount.SetDynamicResource(VisualElement.StyleProperty, "14SpecificColorRegularLabelStyle");
                grid.Children.Add(amount);
                container.Children.Add(grid);

                var moneyContainer = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    InputTransparent = true,
                    VerticalOptions = LayoutOptions.Fill,
                };

                var evaluation = new EvaluationView
                {
                    InputTransparent = true,
                    HorizontalOptions = LayoutOptions.Start,
                };
                // The binding is TwoWay, so a rating set through the EvaluationView is written
                // back to Rating.Evaluation on the line item.
                evaluation.SetBinding(EvaluationView.EvaluationProperty, new Binding { Mode = BindingMode.TwoWay, Path = "Rating.Evaluation" });
                // Visibility depends on Rating through IsNotNullOrEmptyConverter. It is read once,
                // so a Rating assigned later does not reveal the view.
                evaluation.SetBinding(VisualElement.IsVisibleProperty, new Binding { Converter = new IsNotNullOrEmptyConverter(), Mode = BindingMode.OneTime, Path = "Rating" });
                moneyContainer.Children.Add(evaluation);

                var discount = new Label
                {
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                    VerticalOptions = LayoutOptions.Center,
                    VerticalTextAlignment = TextAlignment.Center,
                };
                // Visibility depends on Discounts.Money through DecimalMoreThanZeroConverter, so
                // the struck-through price appears only for lines that convert to true.
                discount.SetBinding(VisualElement.IsVisibleProperty, new Binding { Converter = new DecimalMoreThanZeroConverter(), Mode = BindingMode.OneTime, Path = "Discounts.Money" });
                discount.SetBinding(Label.TextProperty, new Binding { Mode = BindingMode.OneTime, Path = "GrossAmount" });
                discount.SetDynamicResource(VisualElement.StyleProperty, "14CaptionColorRegularLabelStyle");
                // The strikethrough sets GrossAmount apart from the amount shown in the grid
                // above.
                discount.TextDecorations = TextDecorations.Strikethrough;
                moneyContainer.Children.Add(discount);

                container.Children.Add(moneyContainer);

                // The container is the item's root, and its single tap recognizer covers the whole
                // row.
                return container;
            });
        }
    }
}
