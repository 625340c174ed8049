/*
 * Holds the code-built templates of the purchase history view. Each small loader class keeps a
 * reference to the view and produces content by calling back into it. The three transaction
 * loaders combine CreateTransactionCell with lines from CreateTransactionLabel, and differ in
 * icon, tap behaviour and bound paths. The element fields give this code typed access to parts of
 * the view.
 */
using Loyalty.Mobile.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Shapes;

namespace Loyalty.Mobile.Views
{
    public partial class BuysHistoryView : DisposableView
    {
        private DisposableView View;
        private Grid RootGrid;
        private Label TitleLabel;
        private StackLayout RemoveCalendarStackLayout;
        private StackLayout DateFromToStackLayout;
        private Grid MainContentGrid;
        private SwitchView ChaptersSwitch;
        private ScrollView MonthScrollView;
        private StackLayout MonthStackLayout;
        private CollectionView ContentScrollableCollectionView;
        private ModernActivityIndicatorView ModernActivityIndicatorView;

        private sealed class MonthFilterItemTemplateLoader
        {
            internal BuysHistoryView root;
            internal object LoadDataTemplate() => root.LoadDataTemplate();
        }

        private sealed class DateRangeTemplateLoader
        {
            internal BuysHistoryView root;
            /// <summary>
            /// Each call builds a new factory with the view as root and as its only parent value.
            /// </summary>
            internal object LoadDataTemplate() => new DateRangeTemplateFactory { root = root, parentValues = new object[] { root } }.LoadDataTemplate();
        }

        private sealed partial class DateRangeTemplateFactory
        {
            internal BuysHistoryView root;
            internal object[] parentValues;
        }

        private sealed class DateChooserTemplateLoader
        {
            internal BuysHistoryView root;
            internal object LoadDataTemplate() => root.CreateDateChooser();
        }

        private sealed class DateRangeCollectionTemplateLoader
        {
            internal BuysHistoryView root;
            internal object LoadDataTemplate() => root.CreateRangeTransactionsView();
        }

        private sealed class ChapterItemTemplateLoader
        {
            internal BuysHistoryView root;
            /// <summary>
            /// Each call creates new content from the view's TitleItemTemplate.
            /// </summary>
            internal object LoadDataTemplate() => root.TitleItemTemplate.CreateContent();
        }

        private sealed class BuysHistoryItemTemplateLoader
        {
            internal BuysHistoryView root;
            internal object LoadDataTemplate() => root.LoadBuysHistoryTemplate();
        }

        private sealed class PurchaseTemplateLoader
        {
            internal BuysHistoryView root;
            /// <summary>
            /// Purchase row, tappable: a line of caption, return caption, amount, currency sign and
            /// accrual bonus, then a date line.
            /// </summary>
            internal object LoadDataTemplate() => root.CreateTransactionCell("buy_list_item.png", true,
                CreateTransactionLabel("AmountToPayCaption", "ReturnChequeSumCaption", "AmountToPay", "CurrencySign", "AccrualBonus"),
                CreateTransactionLabel("Date"));
        }

        private sealed class ReportTemplateLoader
        {
            internal BuysHistoryView root;
            /// <summary>
            /// Report row, not tappable: one line of caption, amount and currency sign.
            /// </summary>
            internal object LoadDataTemplate() => root.CreateTransactionCell("buy_list_item.png", false,
                CreateTransactionLabel("AmountToPayCaption", "AmountToPay", "CurrencySign"));
        }

        private sealed class BonusTemplateLoader
        {
            internal BuysHistoryView root;
            /// <summary>
            /// Bonus row, tappable: the bonuses, then a line with Date and InDetail.
            /// </summary>
            internal object LoadDataTemplate() => root.CreateTransactionCell("system_bonus.png", true,
                CreateTransactionLabel("Bonuses"),
                CreateTransactionLabel("Date", "InDetail"));
        }

        /// <summary>
        /// One history row: the outlined icon, the given lines beside it and a separator; a
        /// detailed row opens the cheque details of its item on tap.
        /// </summary>
        private ViewCell CreateTransactionCell(string iconFile, bool isDetailed, params View[] lines)
        {
            // The outline takes its stroke from this view's FrameOutlineBrush; the 20-unit icon is
            // centred over it in one Grid cell.
            var outline = new Ellipse { WidthRequest = 30, HeightRequest = 30, Aspect = Stretch.Uniform };
            outline.SetBinding(Shape.StrokeProperty, new Binding(nameof(FrameOutlineBrush), source: this));
            var icon = new Image
            {
                WidthRequest = 20,
                HeightRequest = 20,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                Source = Device.RuntimePlatform == Device.iOS ? "Images/" + iconFile : iconFile
            };

            var linesLayout = new StackLayout { HorizontalOptions = LayoutOptions.FillAndExpand };
            foreach (var line in lines)
                linesLayout.Children.Add(line);

            var rowLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 10,
                Children = { new Grid { VerticalOptions = LayoutOptions.Start, Children = { outline, icon } }, linesLayout }
            };
            // Left margin 40 = 30 outline width + 10 spacing, so the separator starts under the
            // text column.
            var separator = new BoxView { HeightRequest = 1, Margin = new Thickness(40, 20, 0, 0), VerticalOptions = LayoutOptions.End };
            // A dynamic resource, so the colour follows resource changes after the cell is built.
            separator.SetDynamicResource(BackgroundColorProperty, "ItemCommonBackgroundColor");

            var layout = new StackLayout { Margin = new Thickness(20, 20, 10, 0), Children = { rowLayout, separator } };
            if (isDetailed)
            {
                var tap = new TapGestureRecognizer();
                // The command comes from the nearest ancestor whose BindingContext is a
                // BuysHistoryViewModel; OneTime resolves it once.
                tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("GetChequeDetailsCommand", BindingMode.OneTime,
                    source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(BuysHistoryViewModel))));
                // Path "." passes the row's own item as the command parameter.
                tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding(".", BindingMode.OneTime));
                layout.GestureRecognizers.Add(tap);
            }

            var cell = new ExtendedViewCell { View = layout };
            // Rows use the page background as their selected background, taken from resources.
            cell.SetDynamicResource(ExtendedViewCell.SelectedBackgroundColorProperty, "BackgroundColor");
            return cell;
        }

        /// <summary>
        /// A line of the item's values, one span per path; a path the item lacks stays empty.
        /// </summary>
        private static Label CreateTransactionLabel(params string[] paths)
        {
            var text = new FormattedString();
            foreach (var path in paths)
            {
                var span = new Span();
                // OneTime binding: the span is not refreshed if the item's value changes later.
                span.SetBinding(Span.TextProperty, new Binding(path, BindingMode.OneTime,
                    stringFormat: path == "Date" ? "{0:g} " : path == "AmountToPay" ? "{0:N} " : "{0} "));
                text.Spans.Add(span);
            }

            var label = new Label { FormattedText = text };
            // The label style comes from resources by key, so it follows resource changes.
            label.SetDynamicResource(StyleProperty, "16SpecificColorRegularLabelStyle");
            return label;
        }
    }
}
