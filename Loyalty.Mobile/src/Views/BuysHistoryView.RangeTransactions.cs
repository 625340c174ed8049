/*
 * Builds in code the view for the range filter of the buys history: one grid that stacks a
 * recycling list of range transactions, an empty-state splash and a loading indicator in the same
 * cell. The grid shows only when the converter maps FilterType to visible for FilterType.Range.
 * The splash and the indicator appear and disappear through one shared fade trigger. When the
 * binding context becomes a BuysHistoryViewModel, the view also listens to its connectivity events
 * and asks it to refresh the list once a connection returns.
 */
using System;

using Loyalty.Mobile.Models;
using Loyalty.Mobile.ViewModels;
using Loyalty.Mobile.Views.Actions;
using Loyalty.Mobile.Views.Behaviors;
using Loyalty.Mobile.Views.Converters;
using Loyalty.Mobile.Views.Selectors;

using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

using Loyalty.Mobile.Views.Enums;

namespace Loyalty.Mobile.Views
{
    public partial class BuysHistoryView : DisposableView
    {
        /// <summary>
        /// Used as the length of both fades and as the delay before the hiding VisibilityAction, so
        /// the view collapses only after its fade-out has had that time.
        /// </summary>
        private const double FadeDuration = 150d;

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            // Only a BuysHistoryViewModel context hooks the connectivity event, so a null or other
            // context subscribes nothing.
            if (this.BindingContext is BuysHistoryViewModel viewModel)
            {
                viewModel.Connectivity.ConnectivityChanged += OnConnectivityChanged;
            }
        }

        #region -- Private helpers --

        private void OnConnectivityChanged(object sender, Plugin.Connectivity.Abstractions.ConnectivityChangedEventArgs e)
        {
            // Reads the binding context when the event fires rather than using the sender, and
            // acts only when the connection is back.
            if (this.BindingContext is BuysHistoryViewModel viewModel && e.IsConnected)
            {
                // The returned task is discarded, so the handler does not wait for the refresh.
                _ = viewModel.UpdateListOnConnectionRestoredAsync();
            }
        }

        /// <summary>
        /// Passing the factory method means every instantiation of the template builds a new grid.
        /// </summary>
        private DataTemplate CreateRangeTransactionsTemplate() => new DataTemplate(CreateRangeTransactionsView);

        private View CreateRangeTransactionsView()
        {
            var grid = new Grid();

            var listView = new ListView(ListViewCachingStrategy.RecycleElement);
            var heightBehavior = new ListViewContentHeightBehavior();
            var emptySplashView = new ModernEmptySplashView();
            var activityIndicatorView = new ModernActivityIndicatorView();

            // The grid gets its own name scope so the two overlay views can be found by name
            // inside this template, and StyleId takes the same name only when none was set.
            var nameScope = new NameScope();
            NameScope.SetNameScope(grid, nameScope);
            ((INameScope)nameScope).RegisterName("ModernEmptySplashView", emptySplashView);
            if (emptySplashView.StyleId == null)
            {
                emptySplashView.StyleId = "ModernEmptySplashView";
            }

            ((INameScope)nameScope).RegisterName("ModernActivityIndicatorView", activityIndicatorView);
            if (activityIndicatorView.StyleId == null)
            {
                activityIndicatorView.StyleId = "ModernActivityIndicatorView";
            }

            grid.SetBinding(VisualElement.IsVisibleProperty, new Binding("FilterType")
            {
                Converter = new FilterTypeVisibilityConverter { FilterType = FilterType.Range },
            });

            listView.SetValue(Xamarin.Forms.PlatformConfiguration.iOSSpecific.ListView.RowAnimationsEnabledProperty, false);
            listView.HasUnevenRows = true;
            listView.SeparatorVisibility = SeparatorVisibility.None;
            listView.IsPullToRefreshEnabled = false;
            listView.SetDynamicResource(VisualElement.BackgroundColorProperty, "BackgroundColor");
            // OneTime reads RangeTransactions once, so later updates must happen inside that same
            // collection object.
            listView.SetBinding(ListView.ItemsSourceProperty, new Binding("RangeTransactions", BindingMode.OneTime));
            listView.ItemTemplate = (DataTemplate)this.Resources["BuysHistoryItemTemplateSelector"];

            // Bindings through this reference use the page's BindingContext, not the context
            // inherited by the template.
            var pageReference = this.FindByName("View");
            heightBehavior.SetBinding(ListViewContentHeightBehavior.UpdateDataCommandProperty,
                new Binding("BindingContext.Command", BindingMode.OneWay, source: pageReference));
            heightBehavior.SetBinding(ListViewContentHeightBehavior.ItemsCountProperty,
                new Binding("BindingContext.RangeTransactionsCount", BindingMode.OneWay, source: pageReference));
            listView.Behaviors.Add(heightBehavior);
            grid.Children.Add(listView);

            // The splash binds against its inherited context and fades on IsSplashVisible.
            emptySplashView.SetBinding(ModernEmptySplashView.CustomerProviderProperty, new Binding("CustomerProvider", BindingMode.OneTime));
            emptySplashView.Triggers.Add(CreateFadeTrigger(typeof(ModernEmptySplashView), "IsSplashVisible"));
            grid.Children.Add(emptySplashView);

            // Each binding gets its own RelativeBindingSource, which resolves to the nearest
            // ancestor whose BindingContext is a BuysHistoryViewModel.
            activityIndicatorView.SetBinding(ModernActivityIndicatorView.CustomerProviderProperty,
                new Binding("CustomerProvider", BindingMode.OneTime, source: CreateViewModelSource()));
            activityIndicatorView.SetBinding(ModernActivityIndicatorView.IsIndicatorTitleVisibleProperty,
                new Binding("IsLoadingIndicatorTitleVisible", source: CreateViewModelSource()));
            activityIndicatorView.SetBinding(ModernActivityIndicatorView.IsBackgroundVisibleProperty,
                new Binding("IsLoadingBackgroundVisible", BindingMode.OneWay, source: CreateViewModelSource()));
            // The indicator fades in while RangeTransactionsLoading matches "True" and fades out
            // when it stops matching.
            activityIndicatorView.Triggers.Add(CreateFadeTrigger(typeof(ModernActivityIndicatorView), "RangeTransactionsLoading"));
            grid.Children.Add(activityIndicatorView);

            return grid;
        }

        private static RelativeBindingSource CreateViewModelSource()
            => new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(BuysHistoryViewModel));

        private static DataTrigger CreateFadeTrigger(Type targetType, string path)
        {
            // The trigger enters when the bound value matches "True" and exits when it no longer
            // does.
            var trigger = new DataTrigger(targetType)
            {
                Binding = new Binding(path, BindingMode.OneWay),
                Value = "True",
            };

            // Order matters: on enter the view becomes visible before fading in, and on exit the
            // opacity fade runs first while hiding waits FadeDuration.
            trigger.EnterActions.Add(new VisibilityAction { SourceVisibility = false, TargetVisibility = true });
            trigger.EnterActions.Add(new ViewOpacityAnimation { SourceOpacity = 0d, TargetOpacity = 1d, Duration = FadeDuration });
            trigger.ExitActions.Add(new ViewOpacityAnimation { SourceOpacity = 1d, TargetOpacity = 0d, Duration = FadeDuration });
            trigger.ExitActions.Add(new VisibilityAction { SourceVisibility = true, TargetVisibility = false, Delay = FadeDuration });

            return trigger;
        }

        #endregion
    }
}
