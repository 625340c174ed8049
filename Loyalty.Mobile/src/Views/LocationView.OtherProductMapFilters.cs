/*
 * Connects the location map screen to its LocationViewModel. When the binding context arrives, it
 * loads store filters from a LocationFilterService and can put an open-now entry first. It removes
 * repeated filters, publishes the list to the view model and runs an initial filter string through
 * FiltersSelected. Messaging-center notifications, taps and map moves then trigger reloads. In
 * ReloadMap, a MapSearchService is configured, locations are reloaded, any returned stores go to
 * the view model, and the map's visible region is copied back. Most handlers return early while
 * the binding context is null and then treat it as a LocationViewModel.
 */
namespace Loyalty.Mobile.Views
{
    using Loyalty.Mobile.Helpers;
    using Loyalty.Mobile.Helpers.Constants;
    using Loyalty.Mobile.Models.Stores;
    using Loyalty.Mobile.Providers;
    using Loyalty.Mobile.Providers.Stores;
    using Loyalty.Mobile.Services;
    using Loyalty.Mobile.Services.Requests.Stores;
    using Loyalty.Mobile.Services.Responses;
    using Loyalty.Mobile.Services.Responses.Stores;
    using Loyalty.Mobile.ViewModels;
    using Loyalty.Mobile.Views.Enums;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using Xamarin.Essentials;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LocationView : DisposableView
    {
    	#region Variables

        private ConstantsHelper constants;
        /// <summary>
        /// Holds the filter list that InitializeFilters builds, and each run replaces it with a new
        /// empty list, so no filters from a previous run remain.
        /// </summary>
        private MapInputModel input = new MapInputModel();
        MapLastRequestService mapLastRequestService;
        /// <summary>
        /// Created on first use by ConfigureMapSearchService and reused afterwards; ReloadMap reads
        /// its Stores once locations have been reloaded.
        /// </summary>
        MapSearchService mapSearchService;
        /// <summary>
        /// Filters left after duplicates are removed in the last InitializeFilters run;
        /// StoreFilter_Tapped looks names up here, and it stays null until a run reaches that
        /// point.
        /// </summary>
        private List<Models.Stores.StoreFilter> finalFilters;
        private LocationFilterService filterService;

		#endregion

		#region Constructors

		public LocationView()
		{
			InitializeComponent();

            // On iOS the filter modal view leaves the main stack and goes to row 0, column 0 of
            // the modal layout; other platforms keep it where the markup places it.
            if (Device.RuntimePlatform == Device.iOS)
            {
                MainStackLayout.Children.Remove(StoreFilterModalLocationView);
                StoreFilterModalLayout.Children.Add(StoreFilterModalLocationView, 0, 0);
            }
        }

        #endregion

        #region Events
        
        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            // Filters are rebuilt on every binding-context change, and this view is then
            // subscribed as the receiver of the reload message.
            InitializeFilters();
            MessagingCenter.Subscribe<LocationViewModel>(this, MessageCenterConstants.ReloadLocatioStoreFilter, async (sender) =>
            {
                ReloadMap();
            });
        }

        /// <summary>
        /// Showing and hiding both call the same routine.
        /// </summary>
        private void DraggableStoreFilterView_OnShow(object sender, EventArgs e)
        {
            LocationShowHideStoreFilterContent();
        }

        private void DraggableStoreFilterView_OnHide(object sender, EventArgs e)
        {
            LocationShowHideStoreFilterContent();
        }

        private void StoreFilter_Tapped(object sender, EventArgs e)
        {
            // A tap is ignored unless both the tapped element and this view have a binding
            // context.
            if ((sender as FilterElement)?.BindingContext == null || this.BindingContext == null)
                return;

            var context = (FilterElement)(sender as FilterElement).BindingContext;
            // The tapped item is matched to a loaded filter by Name only; if a name repeats, the
            // first match is used, and a name that is not found ends the handler.
            var filterItem = this.finalFilters.FirstOrDefault(x => x.Name == context.Name);
            if (filterItem == null) return;

            var viewModel = this.BindingContext as LocationViewModel;
            viewModel?.FiltersSelected.Execute(filterItem);
            // The filter panel is closed after each accepted selection.
            viewModel.IsStoreFilterVisible = false;
        }
        
        private async void MapShowStoresPages_Tapped(object sender, EventArgs e)
        {
            if (this.BindingContext == null) return;
            var viewModel = ((LocationViewModel)this.BindingContext);
            // A tap while the map is loading is ignored.
            if (viewModel.IsMapLoading) return;
            await ReloadMapLocations(false);
            // The list screen opens only after the location reload has been awaited, and it is
            // given the tabbed view model cast to HomeViewModel.
            await ShowLocationsListOnTakeScreen((HomeViewModel)viewModel.TabbedViewModel);
        }

        private async void MyLocation_OnClicked(object sender, System.EventArgs e)
        {
            try
            {
                if (this.BindingContext == null) return;
                var viewModel = ((LocationViewModel)this.BindingContext);
                var result = await Permissions.CheckStatusAsync<Permissions.LocationWhenInUse>();
                // Disabled, unknown or denied status offers one choice whose label depends on the
                // platform; the same expression is compared on the next line, so the two must stay
                // identical.
                if (result == PermissionStatus.Disabled || result == PermissionStatus.Unknown || result == PermissionStatus.Denied)
                {
                    var action = await Application.Current.MainPage.DisplayActionSheet("Permissions", null, null, DeviceInfo.Platform == DevicePlatform.iOS ? "Go to Settings" : "Activate", "No, thanks");
                    if (action == (DeviceInfo.Platform == DevicePlatform.iOS ? "Go to Settings" : "Activate"))
                    {
                        viewModel.TabbedViewModel.LocationService.OpenSettings();
                        viewModel.TabbedViewModel.GetToday();
                    }
                }
                else if (result == PermissionStatus.Granted)
                {
                    //Only continue if permission status is enabled
                    var status = await Permissions.RequestAsync<Permissions.LocationWhenInUse>();
                    // RequestAsync is reached only when the check above already returned Granted;
                    // a granted result also resets the flag for the location-disabled toast.
                    if (status == PermissionStatus.Granted)
                    {
                        viewModel.TabbedViewModel.LocationService.OpenSettings();
                        viewModel.TabbedViewModel.GetToday();
                        viewModel.TabbedViewModel.LocationService.IsToastShownForLocationDisabled = false;
                    }
                }
                // Every branch that does not return reaches this call, which passes whether the
                // location service reports location as enabled.
                await viewModel.GetMyMapLocations(viewModel.TabbedViewModel.LocationService.IsLocationEnabled);
            }
            catch (Exception ex)
            {
                return;
            }
        }



        private void MapInnerView_OnChanged(object sender, EventArgs e)
        {
            
        }

        private async void CustomMap_OnMapMoved(object sender, EventArgs e)
        {
            if (this.BindingContext == null) return;
            var viewModel = this.BindingContext as LocationViewModel;
            if (viewModel == null) return;
            // Moving the map always makes the store list panel visible.
            viewModel.IsStoreListPanelVisible = true;
            // sakrij sve glavne iterakcije sa mapom (Lista Store-ova, Filteri)
            viewModel.IsMapLoading = true;
            // Passing true hides the main map elements while loading; the call without an argument
            // further down shows them again.
            this.LocationShowHideMainMapElement(true);
            
            // Only elements whose StyleId matches one of these two names are disabled during the
            // refresh and enabled again afterwards.
            var storeElements = this.Elements.Where(x => new[] { "StackLayoutMapElement", "StackLayoutMapElementInnerView" }.Contains(x.StyleId)).ToList();
            foreach (var se in storeElements)
                this.ChildrenDisableEnable(se, false);
            
            // ignorisati sve akcije sa mapom (pomjeranje te dobaviti podatke)
            await RefreshMapLocations();

            // ponovo prikazati Lista Store-ova, Filteri
            viewModel.IsMapLoading = false;
            // This restore happens only after the refresh has been awaited, so the elements stay
            // hidden and disabled for the whole load.
            this.LocationShowHideMainMapElement();
            foreach (var se in storeElements)
                this.ChildrenDisableEnable(se);
        }

        private async void CustomMap_MapClicked(object sender, Xamarin.Forms.Maps.MapClickedEventArgs e)
        {
            if (this.BindingContext == null) return;
            var viewModel = this.BindingContext as LocationViewModel;
            if (viewModel == null) return;
            // Each map tap toggles the store list panel and clears the popup title.
            viewModel.IsStoreListPanelVisible = !viewModel.IsStoreListPanelVisible;
            viewModel.TitleMapPopup = "";
            if (viewModel.IsStoreFilterVisible)
                await MapSearchLocationStackLayout.RelativeTo(CustomMap, () => viewModel.IsStoreFilterVisible = false);
        }

        #endregion

        #region Methods

        private DraggableView CreateStoreFilterView()
        {
            var storeFilterStackLayout = new StackLayout
            {
                StyleId = "StoreFilterStackLayout",
                AutomationId = "StoresPageStoreFilterStackLayout1",
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.Center,
                Spacing = 10,
                Margin = new Thickness(0, 5),
                Padding = new Thickness(0)
            };
            // The stack sits in grid row 1, reads StoreFilters once under a OneTime binding, and
            // builds each item with CreateStoreFilterItemView.
            Grid.SetRow(storeFilterStackLayout, 1);
            storeFilterStackLayout.SetBinding(BindableLayout.ItemsSourceProperty, new Binding("StoreFilters", BindingMode.OneTime));
            BindableLayout.SetItemTemplate(storeFilterStackLayout, new DataTemplate(CreateStoreFilterItemView));

            var storeFilter = new DraggableView
            {
                StyleId = "StoreFilter"
            };
            storeFilter.SetValue(DraggableView.IsDragEnabledProperty, true);
            storeFilter.SetValue(FlyoutView.SnapTypeProperty, SnapType.Down);
            // The TwoWay binding to IsStoreFilterVisible on the element named View works in both
            // directions: a change to the panel writes back to that property, and setting the
            // property shows or hides the panel.
            storeFilter.SetBinding(FlyoutView.ShouldBeVisibleProperty, new Binding("IsStoreFilterVisible", BindingMode.TwoWay, source: this.FindByName("View")));
            storeFilter.OnShow += DraggableStoreFilterView_OnShow;
            storeFilter.OnHide += DraggableStoreFilterView_OnHide;
            storeFilter.Padding = new Thickness(0, 0);
            storeFilter.Content = storeFilterStackLayout;

            return storeFilter;
        }

        private async void InitializeFilters()
        {
            if (this.BindingContext == null)
                return;
            
            var viewModel = (LocationViewModel)this.BindingContext;
            // The whole rebuild is skipped while the tabbed view model reports that the map is
            // loading.
            if (viewModel.TabbedViewModel.IsMapLoading) return;
            
            this.input.StoreFilters = new List<StoreFilter>();
            this.filterService = new LocationFilterService();
            var filters = await this.filterService.GetAllFilters();
            
            if (filters != null && filters.Filters != null && filters.Filters.Any())
            {
                this.input.StoreFilters.AddRange(filters.Filters);
            }
            
            // The open-now entry goes in at index 0 so it is listed first, and it starts
            // unselected.
            if(ViewConstants.IsOpenNowFilterEnabledOnStores)
                this.input.StoreFilters.Insert(0, new StoreFilter { Id = ConstantsHelper.OpenNowFilterId, Name = ConstantsHelper.OpenNowFilterName, Selected = false, Properties = null });
            
            viewModel.FirstExecution = true;
            viewModel.TitleMapPopup = null;
            // Unsubscribing first leaves one MapInnerViewChanged subscription for this view,
            // however often the filters are rebuilt.
            MessagingCenter.Unsubscribe<MapInnerView>(this, MessageCenterConstants.MapInnerViewChanged);
            MessagingCenter.Subscribe<MapInnerView>(this, MessageCenterConstants.MapInnerViewChanged, async (sender) =>
            {
                ReloadMap();
            });

            // Every filter is kept, whether it is selected or not. Distinct removes repeats by
            // StoreFilter equality, and that equality is not defined in this file.
            var distinct = this.input.StoreFilters.Distinct().ToList();
            this.finalFilters = distinct.ToList();
            viewModel.StoreFilters = new ObservableCollection<StoreFilter>(distinct);

            // A filter string is built for the current platform and sent through FiltersSelected,
            // the same command that StoreFilter_Tapped runs with a single StoreFilter.
            var filterString = this.filterService.GenerateLocationFilterString(Device.RuntimePlatform == Device.iOS);
            viewModel.FiltersSelected.Execute(filterString);
        }

        private async void ReloadMap()
        {
            if (this.BindingContext == null)
                return;

            var viewModel = (LocationViewModel)this.BindingContext;
            // Like InitializeFilters, this does nothing while the tabbed view model reports that
            // the map is loading.
            if (viewModel.TabbedViewModel.IsMapLoading) return;

            ConfigureMapSearchService();

            // VisibleRegion is cleared before the reload and, at the end, set from the map's
            // current region, even when no stores came back.
            viewModel.VisibleRegion = null;

            await ReloadMapLocations();

            if (this.mapSearchService.Stores != null)
            {
                // Stores are passed without a push and without generated pins, and then the map is
                // centred on a store.
                await viewModel.InitializeStores(this.mapSearchService.Stores.Stores, push: false, animate: true, generatePins: false);
                viewModel.CenterOnStore();
            }

            viewModel.VisibleRegion = CustomMap.VisibleRegion;
        }

        private void ConfigureMapSearchService()
        {
            if (this.BindingContext == null)
                return;

            var viewModel = (LocationViewModel)this.BindingContext;

            // The service is created once with the tabbed view model's location service, while the
            // two flags below are set again on every call.
            if (mapSearchService == null)
                this.mapSearchService = new MapSearchService(viewModel.TabbedViewModel.LocationService);
            this.mapSearchService.CanCallBonusMechanism = false;
            this.mapSearchService.OnlyStoresHavingAccessPoints = true;
        }
        #endregion
    }
}
