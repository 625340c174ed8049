/*
 * Builds in code the visual tree for one month page of the purchase history: a root grid that
 * stacks a pull-to-refresh list, a touch overlay, an empty-state splash and a loading spinner.
 * Most bindings read the page's own binding context (transactions, loading flags, splash state),
 * while the refresh command comes from the enclosing BuysHistoryViewModel and the next-group
 * command from this view's binding context. A content-height behavior on the list passes the
 * page's DateTime as its command parameter. Key elements are registered by name in a name scope
 * set on the root.
 */
using System;
using Loyalty.Mobile.ViewModels;
using Loyalty.Mobile.ViewModels.Abstract;
using Loyalty.Mobile.Views.Actions;
using Loyalty.Mobile.Views.Behaviors;
using Xamarin.CommunityToolkit.Converters;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;
using iOSListView = Xamarin.Forms.PlatformConfiguration.iOSSpecific.ListView;

namespace Loyalty.Mobile.Views
{
    public partial class BuysHistoryView : DisposableView
    {
        /// <summary>
        /// Each call creates a new root grid with its own name scope and controls.
        /// </summary>
        private object LoadBuysHistoryTemplate()
        {
            var root = new Grid { VerticalOptions = LayoutOptions.Fill };
            var nameScope = new NameScope();
            NameScope.SetNameScope(root, nameScope);
            // The root's width follows the nearest ScrollableCollectionView ancestor, so every
            // page is as wide as the scrolling container.
            root.SetBinding(VisualElement.WidthRequestProperty,
                new Binding("Width", source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestor, typeof(ScrollableCollectionView))));

            var listView = new ListView
            {
                HasUnevenRows = true,
                SeparatorVisibility = SeparatorVisibility.None,
                IsPullToRefreshEnabled = true
            };
            listView.SetValue(iOSListView.RowAnimationsEnabledProperty, false);
            // ItemsSource is bound OneTime, so only the Transactions instance present when the
            // binding first resolves is shown; assigning a new collection to that property later
            // is not picked up.
            listView.SetBinding(ItemsView<Cell>.ItemsSourceProperty, new Binding("Transactions", BindingMode.OneTime));
            listView.SetBinding(ListView.IsRefreshingProperty, new Binding("IsForcedLoading", BindingMode.OneWay));
            // The refresh command is looked up on the nearest ancestor binding context of type
            // BuysHistoryViewModel, not on the page's own context.
            listView.SetBinding(ListView.RefreshCommandProperty,
                new Binding("ForcedMonthlyRefreshCommand", BindingMode.OneTime,
                    source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(BuysHistoryViewModel))));

            object itemTemplateSelector;
            // The selector is looked up in this view's resources first and only then in the
            // application resources.
            if (!Resources.TryGetValue("BuysHistoryItemTemplateSelector", out itemTemplateSelector))
                Application.Current.Resources.TryGetValue("BuysHistoryItemTemplateSelector", out itemTemplateSelector);
            listView.ItemTemplate = (DataTemplate)itemTemplateSelector;

            var contentHeightBehavior = new ListViewContentHeightBehavior();
            // With this view as the source, the command comes from the view's binding context
            // rather than the page's.
            contentHeightBehavior.SetBinding(ListViewContentHeightBehavior.UpdateDataCommandProperty,
                new Binding("BindingContext.GetNextGroupCommand", BindingMode.OneTime, source: this));
            // The parameter and item count come from the list's binding context, which is the page
            // item itself.
            contentHeightBehavior.SetBinding(ListViewContentHeightBehavior.UpdateDataCommandParameterProperty,
                new Binding("BindingContext.DateTime", BindingMode.OneWay, source: listView));
            contentHeightBehavior.SetBinding(ListViewContentHeightBehavior.ItemsCountProperty,
                new Binding("BindingContext.Count", BindingMode.OneWay, source: listView));
            listView.Behaviors.Add(contentHeightBehavior);
            root.Children.Add(listView);

            // InputTransparent lets touches pass through to the list; the overlay covers it with
            // the background color whenever IsTouched is false.
            var touchOverlay = new Grid { InputTransparent = true };
            touchOverlay.SetDynamicResource(VisualElement.BackgroundColorProperty, "BackgroundColor");
            touchOverlay.SetBinding(VisualElement.IsVisibleProperty,
                new Binding("IsTouched", BindingMode.OneWay, new InvertedBoolConverter()));
            root.Children.Add(touchOverlay);

            var emptySplashView = new ModernEmptySplashView();
            emptySplashView.SetBinding(ModernEmptySplashView.CustomerProviderProperty, new Binding("CustomerProvider", BindingMode.OneTime));
            emptySplashView.SetBinding(VisualElement.WidthRequestProperty, new Binding("Width", BindingMode.OneWay, source: root));
            // On entering, the splash becomes visible and then fades in over 150; on exit it fades
            // out and is hidden after a delay equal to the fade, so the fade finishes before it
            // disappears.
            var splashTrigger = new DataTrigger(typeof(ModernEmptySplashView))
            {
                Binding = new Binding("IsSplashVisible", BindingMode.OneWay),
                Value = "True"
            };
            splashTrigger.EnterActions.Add(new VisibilityAction { SourceVisibility = false, TargetVisibility = true });
            splashTrigger.EnterActions.Add(new ViewOpacityAnimation { SourceOpacity = 0d, TargetOpacity = 1d, Duration = 150d });
            splashTrigger.ExitActions.Add(new ViewOpacityAnimation { SourceOpacity = 1d, TargetOpacity = 0d, Duration = 150d });
            splashTrigger.ExitActions.Add(new VisibilityAction { SourceVisibility = true, TargetVisibility = false, Delay = 150d });
            emptySplashView.Triggers.Add(splashTrigger);
            root.Children.Add(emptySplashView);

            // The spinner sits at the bottom center, 10 above the lower edge.
            var loadingIndicator = new ActivityIndicator
            {
                HeightRequest = 50d,
                WidthRequest = 50d,
                Margin = new Thickness(0d, 0d, 0d, 10d),
                IsRunning = true,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.End
            };
            loadingIndicator.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsLoading", BindingMode.OneWay));
            loadingIndicator.SetBinding(ActivityIndicator.ColorProperty,
                new Binding("CustomerProvider.ActivityIndicatorColor", BindingMode.OneTime));
            root.Children.Add(loadingIndicator);

            ((INameScope)nameScope).RegisterName("BuysHistoryRootElement", root);
            // Each StyleId repeats the name registered for that element.
            root.StyleId = "BuysHistoryRootElement";
            ((INameScope)nameScope).RegisterName("CustomListView", listView);
            listView.StyleId = "CustomListView";
            ((INameScope)nameScope).RegisterName("ModernEmptySplashView", emptySplashView);
            emptySplashView.StyleId = "ModernEmptySplashView";

            return root;
        }
    }
}
