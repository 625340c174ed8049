/*
 * Starts the app and chooses its first screen. The constructor registers platform services, builds
 * the Autofac scope and resolves the shared providers and MainViewModel. It then opens one of
 * three screens: a push-notification view, the one-time main-card code, or the default start flow.
 * A background task runs in parallel: it decides demo mode by comparing phone numbers, then
 * applies the toolbar colours and culture. OnSleep and OnResume share _sleepTime and
 * _isPushRequest to decide, on resume, whether to switch back to the home chapter.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using Autofac;
using Loyalty.Mobile.Infrastructure.Autofac;
using Loyalty.Mobile.Providers;
using Loyalty.Mobile.Resources;
using Loyalty.Mobile.Services;
using Loyalty.Mobile.Services.Abstract;
using Loyalty.Mobile.StaticMethods;
using Loyalty.Mobile.ViewModels;
using Loyalty.Mobile.ViewModels.Abstract;
using Loyalty.Mobile.ViewModels.CardActivities;
using Loyalty.Mobile.ViewModels.Extensions;
using Loyalty.Mobile.ViewModels.TabbedViewModels;
using Loyalty.Mobile.Views;
using Loyalty.Mobile.Views.Enums;
using Loyalty.Mobile.Views.Infrastructure;
using Loyalty.Mobile.Views.Styles;
using Plugin.FirebasePushNotification;
using Plugin.Settings.Abstractions;
using Xamarin.CommunityToolkit.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ApplicationResources = Loyalty.Mobile.Resources.AppResources;

[assembly: XamlCompilation(XamlCompilationOptions.Compile)]

namespace Loyalty.Mobile
{
    public partial class App
    {
        private ILifetimeScope _resolvingScope;
        private ICustomerProvider _customerProvider;
        private IViewNavigation _viewNavigation;
        private ILoyaltyCredentialsProvider _loyaltyCredentialsProvider;
        private DataMigrationService _dataMigrationService;
        private IXApplicationProvider _xApplicationProvider;
        /// <summary>
        /// Written in OnSleep and read in OnResume to measure how long the app stayed in the
        /// background.
        /// </summary>
        private DateTime _sleepTime;
        /// <summary>
        /// Static, so a theme dictionary created by ApplyTheme is shared by every App instance.
        /// </summary>
        private static ResourceDictionary _lightResourceDictionary;
        private static ResourceDictionary _darkResourceDictionary;
        private ISettings _settings;
        private ISecureStorage _secureStorage;
        /// <summary>
        /// An int so that Interlocked.Exchange can set it; 1 marks a push-view request since the
        /// last OnSleep, which resets it to 0.
        /// </summary>
        private int _isPushRequest;
        private MainViewModel _mainViewModel;
        /// <summary>
        /// Built already completed from _mainViewModel, so every Wait and Result on it below
        /// returns at once.
        /// </summary>
        private Task<MainViewModel> _mainViewModelInitializationTask;

        public Color ToolbarColor { get; set; }

        public Color ToolbarTextColor { get; set; }

        /// <summary>
        /// Assigned first in the constructor, before any other startup work runs.
        /// </summary>
        public static App Instance { get; private set; }

        /// <summary>
        /// A non-null objectId in chpaterUpdateInfo sends startup straight to the push view; the
        /// chapter may be null.
        /// </summary>
        public App((string chapter, long? objectId) chpaterUpdateInfo)
        {
            Instance = this;
            InitializeComponent();

            LocalizationResourceManager
                .Current
                .Init(ApplicationResources.ResourceManager);

            LocalizationResourceManager.Current.PropertyChanged += CurrentCulture_PropertyChanged;

            DependencyService.Register<IDeviceService>();
            DependencyService.Register<IBrightnessService>();
            DependencyService.Register<XApplicationProvider>();

            var autofacFactory = new AutofacFactory();

            _resolvingScope = autofacFactory.ResolvingScope;

            _settings = _resolvingScope.Resolve<ISettings>();
            _secureStorage = _resolvingScope.Resolve<ISecureStorage>();
            // The returned task is not awaited, so the constructor continues while it runs.
            _resolvingScope
                .Resolve<IDataIterationService>()
                .ApplyAsync();
            _customerProvider = _resolvingScope.Resolve<ICustomerProvider>();

            _mainViewModel = _resolvingScope
                .Resolve<MainViewModel>();

            _mainViewModelInitializationTask = Task.FromResult(_mainViewModel);

            // Off Android, every secure storage entry is removed when no loyalty URL setting is
            // stored; LoginViewModel is then resolved on a pool thread and the instance is
            // discarded.
            if (Device.RuntimePlatform != Device.Android)
            {
                if (string.IsNullOrEmpty(_settings.GetValueOrDefault(Constants.cLoyaltyUrl, null)))
                {
                    _secureStorage.RemoveAll();
                }

                Task.Run(() => _resolvingScope.Resolve<LoginViewModel>());
            }

            _loyaltyCredentialsProvider = _resolvingScope
                .Resolve<ILoyaltyCredentialsProvider>();

            // Not awaited; ShowStartViewAsync later asks the same provider whether credentials are
            // set.
            _loyaltyCredentialsProvider.InitiallyUpdateAsync();

            _viewNavigation = _resolvingScope.Resolve<IViewNavigation>();

            Task.Run(async () =>
            {
                _xApplicationProvider = DependencyService.Get<XApplicationProvider>();

                Device.SetFlags(new[] { "StateTriggers_Experimental" });

                string demoPhoneNumber = _customerProvider.GetDemoAccountPhoneNumber();

                string loyaltyUserPhoneNumber = await _resolvingScope.Resolve<IPhoneNumberService>().GetAsync();

                // Demo mode is on only when the stored phone number equals the demo account
                // number.
                AutofacSettings.IsDemo = demoPhoneNumber.Equals(loyaltyUserPhoneNumber);

                var remoteProvider = _resolvingScope.Resolve<RemoteProvider>();

                if (AutofacSettings.IsDemo)
                {
                    remoteProvider.RaiseOnRemoteChanged(_resolvingScope.Resolve<IRemoteDataService>());
                }

                // Any non-empty stored phone number stops remote observing, in demo mode or not.
                if (!string.IsNullOrEmpty(loyaltyUserPhoneNumber))
                {
                    remoteProvider.RaiseOnStopRemoteObserving();
                }

                // Resources feed the UI, so the colour updates are queued to the main thread while
                // the culture is set here on the pool thread.
                Device.BeginInvokeOnMainThread(() =>
                {
                    Resources[nameof(ToolbarColor)] = _customerProvider.ToolbarColor;
                    Resources[nameof(ToolbarTextColor)] = _customerProvider.ToolbarTextColor;
                });
                ApplicationResources.Culture = new CultureInfo(_customerProvider.Culture);
            });

            CrossFirebasePushNotification.Current.OnNotificationReceived += CurrentOnNotificationReceived;

            string mainCardNumber = _settings.GetValueOrDefault(Constants.cMainCardNumber, null);

            _dataMigrationService = _resolvingScope.Resolve<DataMigrationService>();

            // Precedence: a push object id wins, then the code page when the customer asks for it
            // and a main card number is saved, else the default start view.
            if (chpaterUpdateInfo.objectId.HasValue)
            {
                SetPushNotificationView(chpaterUpdateInfo, false);
            }
            else if (_customerProvider.ShouldDisplayCodePageFirstly
                     && !string.IsNullOrEmpty(mainCardNumber))
            {
                ShowOneTimeCode(mainCardNumber);
            }
            else
            {
                ShowStartViewAsync().SuppressWarning();
            }
        }

        private void CurrentCulture_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            ApplicationResources.Culture = LocalizationResourceManager.Current.CurrentCulture;
        }

        /// <summary>
        /// Only Android shows a local notification here; any exception while displaying it is
        /// caught and dropped.
        /// </summary>
        private void CurrentOnNotificationReceived(object source, FirebasePushNotificationDataEventArgs e)
        {
            try
            {
                if (Device.RuntimePlatform.Equals(Device.Android))
                {
                    StaticLocalNotification.DisplayNotification(e.Data);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Clearing the push flag here means only a push arriving after this sleep affects the next
        /// OnResume.
        /// </summary>
        protected override void OnSleep()
        {
            _isPushRequest = 0;
            _xApplicationProvider.RaiseSleepEvent();
            _sleepTime = DateTime.Now;
        }

        protected override async void OnResume()
        {
            _xApplicationProvider.RaiseResumeEvent();

            // Example: after sleeping one hour, 1 < 2 so the method returns; after three hours
            // with credentials set, the flag stays false and the home chapter is selected.
            bool shouldClearStack = _isPushRequest == 1 || (DateTime.Now - _sleepTime).TotalHours < Constants.cCriticalUpdateOnAppResumeTimeoutHours;

            if (!shouldClearStack)
            {
                shouldClearStack = !await _loyaltyCredentialsProvider.GetAreSetAsync();
            }

            if (shouldClearStack)
            {
                return;
            }

            _mainViewModel.SetChapter<HomeTabbedViewModel>();
        }

        /// <summary>
        /// With credentials, data is migrated and the home chapter shown; without them, migration
        /// is only marked current and the saved flags choose between card registration and home.
        /// </summary>
        private async Task ShowStartViewAsync()
        {
            var mainPage = new MainPage();
            bool areLoyaltyCredentialsSet = await _loyaltyCredentialsProvider.GetAreSetAsync();

            mainPage.SetMainViewMode(MainViewType.Default);

            if (areLoyaltyCredentialsSet)
            {
                _dataMigrationService.MigrateToUpToDate();

                _mainViewModelInitializationTask.Wait();

                _mainViewModel.IsToolbarVisible = true;
                _mainViewModel.SetChapter<HomeTabbedViewModel>();
            }
            else
            {
                _dataMigrationService.SetMigrationIsUpToDate();

                _mainViewModelInitializationTask.Wait();

                // Card registration is entered only when the worksheet is filled and no discount
                // card exists yet; both flags default to false when absent.
                if (_settings.GetValueOrDefault(Constants.cIsWorkcheetFilled, false) && !_settings.GetValueOrDefault(Constants.cIsDiscountCardExist, false))
                {
                    _mainViewModel.IsToolbarVisible = false;

                    string loyaltyToken = await _loyaltyCredentialsProvider.GetDraftTokenAsync();

                    IUserPreferencesUpdateService userPreferencesUpdateService = _resolvingScope.Resolve<IUserPreferencesUpdateService>();

                    // Virtual-card registration is used when its binding activity is enabled;
                    // otherwise physical-card registration.
                    if (userPreferencesUpdateService.UserPreferences.VirtualCardBindingActivityEnabled || (userPreferencesUpdateService.UserPreferences.VirtualCardBindingActivityEnabled && userPreferencesUpdateService.UserPreferences.PhysicalCardBindingActivityEnabled))
                    {
                        if (_viewNavigation.Navigate<CardActivityRegistrationViewModel>() is CardActivityRegistrationViewModel page)
                        {
                            page.InitLoyaltyCredentials(loyaltyToken);
                        }
                    }
                    else
                    {
                        // Navigate returns the view model, cast here; the callback turns off its
                        // back button before the draft token is passed in.
                        PhysicalCardRegistrationViewModel physicalCardRegistrationViewModel = (PhysicalCardRegistrationViewModel)_viewNavigation.Navigate<PhysicalCardRegistrationViewModel>(
                            obj =>
                            {
                                if (obj is PhysicalCardRegistrationViewModel physicalCardRegistrationViewModel)
                                {
                                    physicalCardRegistrationViewModel.BackButtonCanExecute = false;
                                }

                                return Task.CompletedTask;
                            });

                        physicalCardRegistrationViewModel.InitLoyaltyCredentials(loyaltyToken);
                    }
                }
                else
                {
                    _mainViewModel.IsToolbarVisible = true;
                    _mainViewModel.SetChapter<HomeTabbedViewModel>();
                }
            }

            // MainPage is assigned only after the chapter or navigation choice above has been
            // made.
            mainPage.BindingContext = _mainViewModelInitializationTask.Result;
            MainPage = mainPage;
        }

        /// <summary>
        /// Shows the main card page for the given card number, migrating data first.
        /// </summary>
        private void ShowOneTimeCode(string mainCardNumber)
        {
            _dataMigrationService.MigrateToUpToDate();

            var mainPage = new MainPage();

            mainPage.SetMainViewMode(MainViewType.MainCard);

            _mainViewModelInitializationTask.Wait();

            MainPage = mainPage;
            MainViewModel mainViewModel = _mainViewModelInitializationTask.Result;
            mainPage.BindingContext = mainViewModel;

            mainViewModel.ShowMainCardAsync(mainCardNumber).SuppressWarning();
        }

        /// <summary>
        /// With isApplicationLoaded, a PushNotificationViewModel is pushed over the current view;
        /// otherwise a new MainPage in push mode replaces the root. A missing chapter falls back to
        /// the notification chapter name.
        /// </summary>
        public void SetPushNotificationView((string chapter, long? objectId) pushData, bool isApplicationLoaded)
        {
            Interlocked.Exchange(ref _isPushRequest, 1);

            _dataMigrationService.MigrateToUpToDate();

            // The flag and migration still apply even when there is no object id to show.
            if (!pushData.objectId.HasValue)
            {
                return;
            }

            if (isApplicationLoaded)
            {
                var vmNotification = _resolvingScope.Resolve<PushNotificationViewModel>();

                vmNotification.SetPushAsync((pushData.chapter ?? Constants.cNotificationChapterName, pushData.objectId.Value)).SuppressWarning();

                _viewNavigation.NavigateOverAsync(vmNotification);
            }
            else
            {
                var mainPage = new MainPage();

                mainPage.SetMainViewMode(MainViewType.Push);

                _mainViewModelInitializationTask.Wait();

                MainPage = mainPage;
                MainViewModel mainViewModel = _mainViewModelInitializationTask.Result;
                mainPage.BindingContext = mainViewModel;

                _mainViewModel.ShowPushNotificationAsync((pushData.chapter ?? Constants.cNotificationChapterName, pushData.objectId.Value)).SuppressWarning();
            }
        }

        /// <summary>
        /// Returns at once once the light dictionary exists; otherwise removes any dark dictionary
        /// from the merged set and adds a newly cached light one.
        /// </summary>
        public void ApplyTheme()
        {
            if (_lightResourceDictionary != null)
            {
                return;
            }

            if (_darkResourceDictionary != null)
            {
                Resources.MergedDictionaries.Remove(_darkResourceDictionary);
            }

            Resources.Add(_lightResourceDictionary ?? (_lightResourceDictionary = new LightThemeResourceDictionary()));
        }
    }
}
