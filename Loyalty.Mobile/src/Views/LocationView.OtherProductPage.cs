/*
 * Wires the location page to its view model and reacts to page events. The constructor requires
 * every injected service, builds the XAML controls, then creates the view model through the
 * factory and makes it the binding context. On the first appearance it initializes the view model,
 * loads locations and checks notification status, in that order. Selecting a store copies its
 * first address line into the search bar.
 */
using System;
using Loyalty.Mobile.Constants;
using Loyalty.Mobile.Enumerations;
using Loyalty.Mobile.Exceptions;
using Loyalty.Mobile.Mapping;
using Loyalty.Mobile.Models.Wrappers;
using Loyalty.Mobile.Services;
using Loyalty.Mobile.Services.Contracts;
using Loyalty.Mobile.Services.Settings;
using Loyalty.Mobile.ViewModels;
using Loyalty.Mobile.ViewModels.Contracts;
using Loyalty.Mobile.ViewModels.Shared.ContentView;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Maps;
using Position = Xamarin.Forms.Maps.Position;

namespace Loyalty.Mobile.Views
{
    /// <summary>
    /// The Location View
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LocationView
    {
        private readonly IApplicationContextService _appContextService;
        private readonly ILocationService _locationService;
        private readonly ILoggingService _loggingService;
        private readonly ISettingsService _settingsService;
        private readonly IViewModelFactory _viewModelFactory;
        private readonly ILocationViewModel _viewModel;
        private readonly IPageService _pageService;
        private readonly IStoreService _storeService;
        private readonly IMapper _mapper;
        private readonly IArrivalNotificationService _arrivalNotificationService;

        /// <summary>
        /// Initializes a new instance of <see cref="LocationView"/> class.
        /// </summary>
        public LocationView(IViewModelFactory viewModelFactory,
            IApplicationContextService appContextService,
            ILocationService locationService,
            ILoggingService loggingService,
            ISettingsService settingsService,
            IPageService pageService,
            IStoreService storeService,
            IArrivalNotificationService arrivalNotificationService,
            IMapper mapper)
        {
            // Each argument is checked before any UI is built, so a null dependency throws
            // ArgumentNullException naming that parameter and the page is never initialized.
            _viewModelFactory = viewModelFactory ?? throw new ArgumentNullException(nameof(viewModelFactory));
            _appContextService = appContextService ?? throw new ArgumentNullException(nameof(appContextService));
            _locationService = locationService ?? throw new ArgumentNullException(nameof(locationService));
            _loggingService = loggingService ?? throw new ArgumentNullException(nameof(loggingService));
            _settingsService = settingsService ?? throw new ArgumentNullException(nameof(settingsService));
            _pageService = pageService ?? throw new ArgumentNullException(nameof(pageService));
            _storeService = storeService ?? throw new ArgumentNullException(nameof(storeService));
            _arrivalNotificationService = arrivalNotificationService ?? throw new ArgumentNullException(nameof(arrivalNotificationService));
            _mapper = mapper ?? throw new ArgumentNullException(nameof(mapper));

            // The view model is assigned as BindingContext after the controls exist, so the XAML
            // bindings resolve against it.
            InitializeComponent();
            _viewModel = _viewModelFactory.CreateLocationViewModel();
            BindingContext = _viewModel;
        }

        #region Event Handlers
        /// <summary>
        /// Invoked when the page is about to be displayed.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // Gated on IsFirstAppearing, so returning to the page does not reload locations or
            // repeat the notification check.
            if (IsFirstAppearing)
            {
                // Awaited before the commands run, so both commands act on an initialized view
                // model; null is passed because there is no navigation data.
                await _viewModel.InitializeAsync(null);
                _viewModel.LoadLocationsCommand.Execute(null);
                _viewModel.CheckNotificationStatusCommand.Execute(null);
            }
        }

        /// <summary>
        /// Invoked after the page is dismissed.
        /// </summary>
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
        }

        /// <summary>
        /// Called when an item is selected.
        /// </summary>
        /// <param name="item">The item.</param>
        void OnSelected(object item)
        {
            // Only StoreGpsWrapper items are handled; null or any other type is ignored.
            if (item is StoreGpsWrapper store)
            {
                try
                {
                    // A null Address throws here and is handled by the catch below.
                    SearchBarEntry.Text = store.Address.AddressLine1;
                }
                catch (Exception ex)
                {
                    // The exception is recorded through Track and not rethrown, so a failed
                    // selection leaves the search text unchanged instead of crashing the page.
                    ex.Track();
                }
            }
        }
        #endregion
    }
}
