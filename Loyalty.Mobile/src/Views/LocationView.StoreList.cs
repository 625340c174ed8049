/*
 * Builds the grouped store list for the location view in code. The list's groups, pull-to-refresh
 * switch, refresh command and refreshing flag are all bound one-way to the nearest ancestor
 * StoresViewModel. Group headers come from CreateStoreGroupHeaderCell. Templates and colors are
 * looked up by key through FindStaticResource.
 */
using Autofac;
using Xamarin.Essentials;
using Xamarin.Forms;
using Loyalty.Mobile.ViewModels;
using Loyalty.Mobile.ViewModels.Stores;
using Loyalty.Mobile.Models;

namespace Loyalty.Mobile.Views
{
    public partial class LocationView : DisposableView
    {
        private ListView CreateCollectionStoreListView()
        {
            var storeListView = new ListView(ListViewCachingStrategy.RecycleElement)
            {
                StyleId = "CollectionStoreListView",
                AutomationId = "CollectionTemplateListView1"
            };
            // Turns off iOS row insert and remove animations for this list.
            storeListView.SetValue(Xamarin.Forms.PlatformConfiguration.iOSSpecific.ListView.RowAnimationsEnabledProperty, false);
            storeListView.SetBinding(ListView.ItemsSourceProperty, CreateStoresViewModelBinding("StoreGroups"));
            storeListView.HasUnevenRows = true;
            // If the key is not found, the lookup returns null, so the list gets no item template.
            storeListView.ItemTemplate = (DataTemplate)FindStaticResource("StoreItemCollectionTemplate");
            storeListView.SetBinding(ListView.IsPullToRefreshEnabledProperty, CreateStoresViewModelBinding("IsPullToRefreshEnabled"));
            storeListView.SeparatorVisibility = SeparatorVisibility.None;
            storeListView.IsGroupingEnabled = true;
            storeListView.SetBinding(ListView.RefreshCommandProperty, CreateStoresViewModelBinding("Command"));
            storeListView.SetBinding(ListView.IsRefreshingProperty, CreateStoresViewModelBinding("IsRefreshing"));
            // The factory runs once for each header cell, and that cell's binding context is the
            // group object.
            storeListView.GroupHeaderTemplate = new DataTemplate(CreateStoreGroupHeaderCell);
            return storeListView;
        }

        private object CreateStoreGroupHeaderCell()
        {
            var headerLayout = new StackLayout
            {
                AutomationId = "StoreItemCollectionTemplateStacklayoutGrouping1",
                Padding = new Thickness(15, 0),
                BackgroundColor = (Color)FindStaticResource("BackgroundColor")
            };

            var titleLabel = new Label();
            // This binds to the group's own Title, not to the stores view model.
            titleLabel.SetBinding(Label.TextProperty, nameof(StoreGroupViewModel.Title));
            titleLabel.SetDynamicResource(VisualElement.StyleProperty, "18SpecificColorBoldLabelStyle");
            headerLayout.Children.Add(titleLabel);

            return new ViewCell
            {
                Height = 30,
                View = headerLayout
            };
        }

        private static Binding CreateStoresViewModelBinding(string path)
        {
            // FindAncestorBindingContext walks up the visual tree to the first binding context of
            // type StoresViewModel, so the list's own context can be something else.
            return new Binding(
                path,
                BindingMode.OneWay,
                source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(StoresViewModel)));
        }

        private object FindStaticResource(string key)
        {
            // Keys in this view's resources take priority over application-wide ones.
            if (Resources != null && Resources.TryGetValue(key, out var value))
            {
                return value;
            }

            var applicationResources = Application.Current?.Resources;
            if (applicationResources != null && applicationResources.TryGetValue(key, out value))
            {
                return value;
            }

            return null;
        }
    }
}
