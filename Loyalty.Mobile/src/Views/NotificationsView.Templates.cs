/*
 * Builds the notifications list cell in code rather than in markup. The two loader classes each
 * hold the owning view and hand a DataTemplate a method that asks that view for a new cell or
 * content view. Each cell binds its own values, such as Date, Title, IsSelected and IsRead, to the
 * notification in its BindingContext. Commands and captions are found on the nearest ancestor
 * NotificationsViewModel. Marking a message and ending a swipe go to handlers in the view's
 * code-behind, and the other actions go to view-model commands.
 */
using Loyalty.Mobile.ViewModels;
using Loyalty.Mobile.Views.Actions;
using Loyalty.Mobile.Views.Converters;
using Loyalty.Mobile.Views.CustomViews;
using Xamarin.CommunityToolkit.Converters;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.PancakeView;

namespace Loyalty.Mobile.Views
{
    public partial class NotificationsView : DisposableView
    {
        /// <summary>
        /// root must be set before the template first loads a cell, because each load calls back
        /// into that view and gets a new cell from it.
        /// </summary>
        private sealed class NotificationTemplateLoader
        {
            internal NotificationsView root;
            internal object[] parentValues;
            internal object LoadDataTemplate() => root.CreateNotificationCell();
        }

        /// <summary>
        /// Like the cell loader, except that each load returns the view that shows a notification's
        /// content.
        /// </summary>
        private sealed class NotificationContentTemplateLoader
        {
            internal NotificationsView root;
            internal object[] parentValues;
            internal object LoadDataTemplate() => root.CreateNotificationContentView();
        }

        /// <summary>
        /// On iOS the file is looked up under "Images/", and on other platforms by its bare name:
        /// "read.png" becomes "Images/read.png" on iOS. The string converts implicitly to a
        /// FileImageSource.
        /// </summary>
        private static FileImageSource PlatformImage(string file) =>
            Device.RuntimePlatform == Device.iOS ? "Images/" + file : file;

        /// <summary>
        /// One message of the list: swiping one way marks it read, the other way deletes it; the
        /// date chip marks it for group actions, a tap on the row shows its content.
        /// </summary>
        private ViewCell CreateNotificationCell()
        {
            // Paths bound with this source resolve against the list's NotificationsViewModel,
            // while paths without a source resolve against the notification the cell shows.
            var notificationsViewModel = new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(NotificationsViewModel));

            var readStatusButton = new StackLayout
            {
                HorizontalOptions = LayoutOptions.Start,
                Children = { new Image { WidthRequest = 10, HeightRequest = 10, Margin = new Thickness(20), VerticalOptions = LayoutOptions.CenterAndExpand, Source = PlatformImage("read.png") } }
            };
            // This is the content of the left swipe item, the one used to mark a message read. It
            // has no command of its own here.
            readStatusButton.SetDynamicResource(BackgroundColorProperty, "HaveReadColor");

            var deleteCaption = new Label { VerticalOptions = LayoutOptions.StartAndExpand };
            deleteCaption.SetDynamicResource(StyleProperty, "14WarnColorRegularLabelStyle");
            // OneTime reads the caption once, when the cell binds.
            deleteCaption.SetBinding(Label.TextProperty, new Binding(nameof(NotificationsViewModel.SwipeRightNotificationDeleteButtonCaption), BindingMode.OneTime, source: notificationsViewModel));
            var deleteItem = new SwipeItemView
            {
                Content = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.End,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    Spacing = 0,
                    Padding = new Thickness(10, 10, 20, 10),
                    Children = { new Image { WidthRequest = 20, HeightRequest = 20, VerticalOptions = LayoutOptions.EndAndExpand, Source = PlatformImage("red_trash.png") }, deleteCaption }
                }
            };
            // The command lives on the page's view model. The "." path passes the swiped
            // notification itself as the parameter.
            deleteItem.SetBinding(SwipeItemView.CommandProperty, new Binding(nameof(NotificationsViewModel.DeleteSwipedNotificationCommand), source: notificationsViewModel));
            deleteItem.SetBinding(SwipeItemView.CommandParameterProperty, new Binding("."));

            // On Android a top padding of -2 lifts the date text slightly; other platforms get no
            // padding.
            var dateLabel = new Label
            {
                Margin = new Thickness(15, 5),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                Padding = Device.RuntimePlatform == Device.Android ? new Thickness(0, -2, 0, 0) : new Thickness(0)
            };
            // Day and month are zero-padded to two digits and joined by dots ahead of the
            // four-digit year.
            dateLabel.SetBinding(Label.TextProperty, new Binding("Date", stringFormat: "{0:dd.MM.yyyy}"));
            dateLabel.SetDynamicResource(StyleProperty, "16SpecificColorRegularLabelStyle");
            // The date and the check mark bind to IsSelected in opposite senses, so the chip shows
            // exactly one of them: the date until the message is marked, then the check mark.
            dateLabel.SetBinding(IsVisibleProperty, new Binding("IsSelected", converter: new InvertedBoolConverter()));
            var checkMark = new Image
            {
                HeightRequest = 25,
                WidthRequest = 25,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.Center,
                Source = PlatformImage("bold_check_mark.png")
            };
            checkMark.SetBinding(IsVisibleProperty, "IsSelected");

            // The inner grid is InputTransparent, so taps on the date or check mark reach the
            // chip's own tap recognizer.
            var markView = new PancakeView
            {
                CornerRadius = 15,
                HeightRequest = 30,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Fill,
                Content = new Grid
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HeightRequest = 20,
                    InputTransparent = true,
                    Children = { dateLabel, checkMark }
                }
            };
            markView.SetDynamicResource(BackgroundColorProperty, "ItemCommonBackgroundColor");
            var markTap = new TapGestureRecognizer();
            // Marking goes through a code-behind handler rather than a command. Its parameter is
            // the notification, taken from the cell's BindingContext.
            markTap.Tapped += MarkPancakeViewGestureRecognizer_Tapped;
            markTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
            markView.GestureRecognizers.Add(markTap);
            // While IsSelected is true the trigger's color replaces the chip's dynamic background;
            // when it turns false, the "ItemCommonBackgroundColor" resource applies again.
            var selectedTrigger = new DataTrigger(typeof(PancakeView)) { Binding = new Binding("IsSelected"), Value = true };
            selectedTrigger.Setters.Add(new Setter { Property = BackgroundColorProperty, Value = new DynamicResource("NotificationMarkupColor") });
            markView.Triggers.Add(selectedTrigger);

            var subjectLabel = new Label
            {
                Padding = new Thickness(0, 5),
                InputTransparent = true,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                VerticalTextAlignment = TextAlignment.Center
            };
            // Column 1 is the star column. The chip stays in column 0, which is 120 units wide.
            Grid.SetColumn(subjectLabel, 1);
            subjectLabel.SetBinding(Label.TextProperty, new Binding("Title", converter: new FirstCharIsUpperCaseConverter()));
            subjectLabel.SetDynamicResource(StyleProperty, "18SpecificColorRegularLabelStyle");
            // A read message's subject switches to the caption color.
            var readTrigger = new DataTrigger(typeof(Label)) { Binding = new Binding("IsRead"), Value = true };
            readTrigger.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = new DynamicResource("CaptionColor") });
            subjectLabel.Triggers.Add(readTrigger);

            var rowGrid = new Grid
            {
                ColumnSpacing = 15,
                Padding = new Thickness(20, 10),
                ColumnDefinitions = { new ColumnDefinition { Width = 120 }, new ColumnDefinition { Width = GridLength.Star } },
                Children = { markView, subjectLabel }
            };
            rowGrid.SetDynamicResource(BackgroundColorProperty, "BackgroundColor");
            var rowLayout = new StackLayout { Children = { rowGrid } };
            var contentTap = new TapGestureRecognizer();
            // A tap on the row shows the content through the page command, with the notification
            // as parameter.
            contentTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding(nameof(NotificationsViewModel.ShowNotificationContentCommand), BindingMode.OneTime, source: notificationsViewModel));
            contentTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
            rowLayout.GestureRecognizers.Add(contentTap);

            // The left items offer marking as read and the right items offer deletion.
            var swipeView = new CustomSwipeView
            {
                SwipeTreshold = 5,
                LeftItems = new SwipeItems { new SwipeItemView { Content = readStatusButton } },
                RightItems = new SwipeItems { deleteItem },
                Content = rowLayout
            };
            // Only the right items close the swipe after being invoked; the left items keep the
            // default behavior.
            swipeView.RightItems.SwipeBehaviorOnInvoked = SwipeBehaviorOnInvoked.Close;
            swipeView.SwipeEnded += SwipeView_SwipeEnded;
            // Once IsRead becomes true, the enter action clears the left items, so a read message
            // no longer offers the read swipe.
            var readSwipeTrigger = new DataTrigger(typeof(SwipeView)) { Binding = new Binding("IsRead", BindingMode.OneWay), Value = true };
            readSwipeTrigger.EnterActions.Add(new ClearNotificationLeftItemsAction());
            swipeView.Triggers.Add(readSwipeTrigger);

            var separator = new BoxView { HeightRequest = 1, Opacity = 0.2, Margin = new Thickness(0, 0, 20, 0), HorizontalOptions = LayoutOptions.End };
            separator.SetDynamicResource(BackgroundColorProperty, "SeparatorColor");
            // The separator's width follows the subject label's width, and it is aligned to the
            // end with a 20-unit right margin, so the line runs under the subject and not under
            // the chip.
            separator.SetBinding(WidthRequestProperty, new Binding(nameof(Width), source: subjectLabel));

            var cell = new ExtendedViewCell
            {
                View = new StackLayout { Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.FillAndExpand, Spacing = 0, Children = { swipeView, separator } }
            };
            // The selected background equals the page background, so tapping a row leaves no
            // selection highlight.
            cell.SetDynamicResource(ExtendedViewCell.SelectedBackgroundColorProperty, "BackgroundColor");
            return cell;
        }
    }
}
