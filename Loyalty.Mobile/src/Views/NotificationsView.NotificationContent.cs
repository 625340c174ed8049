/*
 * Builds, in code, the draggable panel that shows one selected notification: a title, its date, a
 * separator, and a web view body with a loading indicator laid over it. The panel takes its height
 * from the enclosing NotificationsView's WorkAreaHeight and is shown or hidden through this view's
 * IsNotificationContentVisible. Every child binding (Title, Date, Source, CustomerProvider,
 * IsLoading) resolves against the SelectedNotification of the nearest NotificationsViewModel
 * context.
 */
using Loyalty.Mobile.ViewModels;
using Loyalty.Mobile.Views.Actions;
using Loyalty.Mobile.Views.Enums;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using AndroidWebView = Xamarin.Forms.PlatformConfiguration.AndroidSpecific.WebView;

namespace Loyalty.Mobile.Views
{
    public partial class NotificationsView : DisposableView
    {

        private View CreateNotificationContentView()
        {
            var flyout = new DraggableView();
            flyout.SetValue(DraggableView.IsDragEnabledProperty, true);
            flyout.SetValue(FlyoutView.SnapTypeProperty, SnapType.Down);
            flyout.SetBinding(DraggableView.DesiredHeightProperty, new Binding(
                "WorkAreaHeight",
                BindingMode.OneWay,
                source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestor, typeof(NotificationsView))));
            // TwoWay keeps the flyout and IsNotificationContentVisible in step in both directions,
            // so a change on either side updates the other.
            flyout.SetBinding(FlyoutView.ShouldBeVisibleProperty, new Binding(
                "IsNotificationContentVisible",
                BindingMode.TwoWay,
                source: this));

            var content = new StackLayout { Spacing = 10d };
            // The stack's context is looked up through ancestor binding contexts, so changing
            // SelectedNotification rebinds all of the child labels and views below at once.
            content.SetBinding(BindingContextProperty, new Binding(
                "SelectedNotification",
                BindingMode.OneWay,
                source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(NotificationsViewModel))));

            var titleLabel = new Label
            {
                HorizontalOptions = LayoutOptions.StartAndExpand,
                LineBreakMode = LineBreakMode.TailTruncation,
                MaxLines = 1,
                Margin = new Thickness(10d, 0d)
            };
            titleLabel.SetDynamicResource(StyleProperty, "16CaptionColorBoldLabelStyle");
            // No source is given, so Title is read from the stack's inherited context, the
            // selected notification.
            titleLabel.SetBinding(Label.TextProperty, new Binding("Title", BindingMode.OneWay));
            content.Children.Add(titleLabel);

            var dateLabel = new Label
            {
                HorizontalOptions = LayoutOptions.StartAndExpand,
                MaxLines = 1,
                Margin = new Thickness(10d, 0d)
            };
            dateLabel.SetDynamicResource(StyleProperty, "14SpecificColorRegularLabelStyle");
            // The format gives a two-digit day and month, a four-digit year and a 24-hour clock
            // time, separated by dots and a colon.
            dateLabel.SetBinding(Label.TextProperty, new Binding("Date", BindingMode.OneWay, stringFormat: "{0:dd.MM.yyyy HH:mm}"));
            content.Children.Add(dateLabel);

            var separator = new BoxView
            {
                HeightRequest = 1d,
                Margin = new Thickness(10d, 0d)
            };
            separator.SetDynamicResource(BackgroundColorProperty, "FrameBorderColor");
            content.Children.Add(separator);

            // Both children go into the grid's default cell, so the loading indicator is drawn
            // over the web view instead of below it.
            var bodyGrid = new Grid { VerticalOptions = LayoutOptions.FillAndExpand };

            var webView = new CustomWebView
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            // Pinch zoom stays enabled on Android while the next line hides the on-screen zoom
            // buttons.
            webView.SetValue(AndroidWebView.EnableZoomControlsProperty, true);
            webView.SetValue(AndroidWebView.DisplayZoomControlsProperty, false);
            webView.ShowReferencesInSeparateView = true;
            webView.SetValue(CustomWebView.iOSMaxZoomScaleProperty, 3);
            webView.SetBinding(WebView.SourceProperty, new Binding("Source", BindingMode.OneWay));
            // OneTime reads CustomerProvider when the binding context is set and ignores its later
            // change notifications.
            webView.SetBinding(CustomWebView.CustomerProviderProperty, new Binding("CustomerProvider", BindingMode.OneTime));
            bodyGrid.Children.Add(webView);

            // Starting fully transparent and hidden matches the enter animation's source opacity
            // of 0, so the first fade-in does not jump.
            var loadingIndicator = new ModernActivityIndicatorView
            {
                Opacity = 0d,
                IsVisible = false
            };
            loadingIndicator.SetValue(ModernActivityIndicatorView.IsIndicatorTitleVisibleProperty, false);
            loadingIndicator.SetValue(ModernActivityIndicatorView.IsBackgroundVisibleProperty, true);
            loadingIndicator.SetBinding(ModernActivityIndicatorView.CustomerProviderProperty, new Binding("CustomerProvider", BindingMode.OneTime));

            var loadingTrigger = new DataTrigger(typeof(ModernActivityIndicatorView))
            {
                Binding = new Binding("IsLoading", BindingMode.OneWay),
                Value = "True"
            };
            // The indicator is made visible before it fades in, otherwise the 0 to 1 fade would
            // play on a hidden view.
            loadingTrigger.EnterActions.Add(new VisibilityAction
            {
                SourceVisibility = false,
                TargetVisibility = true
            });
            loadingTrigger.EnterActions.Add(new ViewOpacityAnimation
            {
                SourceOpacity = 0d,
                TargetOpacity = 1d,
                Duration = 150d
            });
            loadingTrigger.ExitActions.Add(new ViewOpacityAnimation
            {
                SourceOpacity = 1d,
                TargetOpacity = 0d,
                Duration = 150d
            });
            // The delay equals the fade's Duration of 150, so the indicator is hidden only after
            // it has faded out.
            loadingTrigger.ExitActions.Add(new VisibilityAction
            {
                SourceVisibility = true,
                TargetVisibility = false,
                Delay = 150d
            });
            loadingIndicator.Triggers.Add(loadingTrigger);
            bodyGrid.Children.Add(loadingIndicator);

            content.Children.Add(bodyGrid);

            flyout.Content = content;
            return flyout;
        }
    }
}
