/*
 * Autofac module that registers the app's view models, tab items, credential providers and
 * platform adapters. Each registration either gives a fresh instance per resolve or one shared
 * instance. The remote data service is picked at resolve time between a demo and a live
 * implementation, both held in this module's fields. Several interfaces get more than one
 * implementation: consumers that resolve a collection receive all of them in registration order,
 * while a single resolve gets the last one registered.
 */
using System;
using Autofac;
using Loyalty.Mobile.Services;
using Loyalty.Mobile.ViewModels;
using Plugin.Settings;
using Plugin.Settings.Abstractions;
using Loyalty.Mobile.Services.Abstract;
using Loyalty.Mobile.ViewModels.Abstract;
using Loyalty.Mobile.ViewModels.Agreements;
using Loyalty.Mobile.ViewModels.BuysHistoryViewModels;
using Loyalty.Mobile.ViewModels.CardActivities;
using Loyalty.Mobile.ViewModels.ChequeViewModelFactory;
using Loyalty.Mobile.ViewModels.Stores;
using Loyalty.Mobile.ViewModels.TabbedViewModels;
using Loyalty.Mobile.ViewModels.TabbedViewModels.Abstract;
using Loyalty.Mobile.ViewModels.Wrapper;
using Loyalty.Mobile.Views;
using Loyalty.Mobile.Infrastructure.Conjugator;
using Loyalty.Mobile.Providers;
using Loyalty.Mobile.ViewModels.Bonuses;
using Loyalty.Mobile.ViewModels.Profile;
using Loyalty.Mobile.Views.Infrastructure;

namespace Loyalty.Mobile.Infrastructure.Autofac
{
    public class ViewModelModule : Module
    {
        /// <summary>
        /// Created with the module, so every registration below hands out these same two objects,
        /// whichever service type asks for them.
        /// </summary>
        private DemoDataService _demoRestService = new DemoDataService();
        private RemoteDataService _remoteDataService = new RemoteDataService();

        protected override void Load(ContainerBuilder builder)
        {
            base.Load(builder);

            // Types with no lifetime call give a new instance on each resolve. Those marked
            // SingleInstance get one instance that is shared and keeps its state for the
            // container's whole life.
            builder.RegisterType<IntroductionViewModel>();
            builder.RegisterType<StoreViewModel>();
            builder.RegisterType<TermsOfUseViewModel>();
            builder.RegisterType<LicenseViewModel>();
            builder.RegisterType<ConfidentialPolicyViewModel>();
            builder.RegisterType<ApplicationVersionViewModel>();
            builder.RegisterType<CardActivityViewModel>();
            builder.RegisterType<CardActivityRegistrationViewModel>();
            builder.RegisterType<VirtualCardViewModel>();
            builder.RegisterType<PhysicalCardViewModel>();
            builder.RegisterType<PhysicalCardRegistrationViewModel>();
            // Shared, so every consumer that resolves the home view model sees the same state.
            builder.RegisterType<HomeViewModel>().SingleInstance();
            builder.RegisterType<LoginViewModel>();
            builder.RegisterType<VerificationCodeViewModel>();
            builder.RegisterType<AboutViewModel>();
            builder.RegisterType<BonusesChapterViewModel>();
            builder.RegisterType<BuysChapterViewModel>();
            builder.RegisterType<BuysHistoryViewModel>();
            builder.RegisterType<CardsViewModel>();
            builder.RegisterType<CouponsViewModel>();
            builder.RegisterType<FavoriteCategoriesViewModel>();
            builder.RegisterType<GiftsViewModel>();
            builder.RegisterType<InfoViewModel>();
            builder.RegisterType<AgreementViewModel>();
            builder.RegisterType<NotificationsViewModel>();
            builder.RegisterType<ProfileViewModel>();
            builder.RegisterType<ProfileRegistrationViewModel>();
            builder.RegisterType<StoresViewModel>().SingleInstance();
            builder.RegisterType<IndicatorViewModel>().SingleInstance();
            builder.RegisterType<CardManagementViewModel>();
            builder.RegisterType<OneTimeCodeViewModel>();
            builder.RegisterType<BarcodeViewModel>();
            builder.RegisterType<PushNotificationViewModel>();
            // The three conjugator types are each resolved as one shared instance.
            builder.RegisterType<Conjugator.Conjugator>().SingleInstance();
            builder.RegisterType<InConjugator>().SingleInstance();
            builder.RegisterType<DuringConjugator>().SingleInstance();
            builder.RegisterType<WishListViewModel>();
            builder.RegisterType<ChangePasswordViewModel>();
            builder.RegisterType<DeleteAccountPropertyViewModel>();
            builder.RegisterType<SettingsViewModel>().SingleInstance();
            builder.RegisterType<ApplicationUpdateViewModel>();
            builder.RegisterType<BindCardRegistrationViewModel>();
            builder.RegisterType<BindCardViewModel>().SingleInstance();
            builder.RegisterType<NotificationViewModel>();
            builder.RegisterType<StoreAreaChooseViewModel>().SingleInstance();
            builder.RegisterType<StoreLocalityChooseViewModel>().SingleInstance();
            builder.RegisterType<ChooseDateViewModel>().SingleInstance();
            builder.RegisterType<ChooseEnumViewModel>().SingleInstance();
            builder.RegisterType<PricecheckerViewModel>();
            builder.RegisterType<FeedbackViewModel>();
            builder.RegisterType<ProductEvaluationViewModel>();
            builder.RegisterType<StorePickerViewModel>();
            builder.RegisterType<CodeValidationViewModel>();

            // The lambda runs on every resolve, so AutofacSettings.IsDemo is read at that moment.
            // Changing it switches later resolutions between the two held services, while
            // consumers already resolved keep the one they got.
            builder.Register(c => AutofacSettings.IsDemo ? (IRemoteDataService)_demoRestService : _remoteDataService).As<IRemoteDataService>();
            // The concrete types map to the same field instances, so code asking for the concrete
            // type shares state with code asking for IRemoteDataService.
            builder.Register(c => _demoRestService).As<DemoDataService>();
            builder.Register(c => _remoteDataService).As<RemoteDataService>();

            builder.RegisterType<StoreCollectionViewModel>();
            builder.RegisterType<StoreLocationViewModel>();

            // CrossSettings.Current is captured once, when the module loads, and that one object
            // is handed to every consumer.
            builder.RegisterInstance(CrossSettings.Current).As<ISettings>().SingleInstance();

            builder.RegisterType<MediaPickerWrapper>().As<IMediaPicker>();

            // Credential and phone-number providers are shared container-wide, so values they hold
            // are visible to every consumer.
            builder.RegisterType<RegistrationCredentialsProvider>().As<IRegistrationCredentialsProvider>().SingleInstance();
            builder.RegisterType<LoyaltyCredentialsProvider>().As<ILoyaltyCredentialsProvider>().SingleInstance();
            builder.RegisterType<MironorCredentialsProvider>().As<IMironorCredentialsProvider>().SingleInstance();
            builder.RegisterType<PhoneNumberService>().As<IPhoneNumberService>().SingleInstance();

            builder.RegisterType<ServiceResolver>().As<IServiceResolver>().SingleInstance();

            // Six implementations are registered for IPropertyCustructor. A collection resolve
            // yields all six in this order; a single resolve yields StringPropertyConstructor, the
            // last one registered.
            builder.RegisterType<BoolPropertyConstructor>().As<IPropertyCustructor>().SingleInstance();
            builder.RegisterType<DatePropertyConstructor>().As<IPropertyCustructor>().SingleInstance();
            // One instance per lifetime scope. Its settable properties are filled after
            // construction, which lets it take part in a dependency cycle that constructor
            // injection would reject.
            builder.RegisterType<EnumPropertyConstructor>().As<IPropertyCustructor>().InstancePerLifetimeScope().PropertiesAutowired(PropertyWiringOptions.AllowCircularDependencies);
            builder.RegisterType<IntegerPropertyConstructor>().As<IPropertyCustructor>().SingleInstance();
            builder.RegisterType<PhonePropertyConstructor>().As<IPropertyCustructor>().SingleInstance();
            builder.RegisterType<StringPropertyConstructor>().As<IPropertyCustructor>().SingleInstance();
            builder.RegisterType<ChequeViewModelFactory>().As<IChequeViewModelFactory>().SingleInstance();

            // Storage and platform adapters are created anew on each resolve.
            builder.RegisterType<ViewModels.Adapters.XamarinSecureStorage>().As<ISecureStorage>();
            builder.RegisterType<ViewModels.Adapters.EssentialsAdapter>().As<IEssentials>();

            // Two handlers share IBonusDetailHandler. A single resolve gives BonusDetailHandler; a
            // collection gives both, system handler first.
            builder.RegisterType<SystemBonusDetailHandler>().As<IBonusDetailHandler>();
            builder.RegisterType<BonusDetailHandler>().As<IBonusDetailHandler>();

            builder.RegisterType<MainViewModel>();

            // The home tab is exposed both as a mandatory tab item and under the name
            // "HomeTabbedViewModel". Because it is SingleInstance, both routes return the same
            // object.
            builder.RegisterType<HomeTabbedViewModel>().As<IMandatoryTabbedItem>().Named<HomeTabbedViewModel>("HomeTabbedViewModel").SingleInstance();
            // The remaining four mandatory tabs are per-dependency, so each collection resolve
            // builds new instances of them next to the shared home tab.
            builder.RegisterType<GiftTabbedViewModel>().As<IMandatoryTabbedItem>();
            builder.RegisterType<MainCardTabbedViewModel>().As<IMandatoryTabbedItem>();
            builder.RegisterType<LocationTabbedViewModel>().As<IMandatoryTabbedItem>();
            builder.RegisterType<MoreTabbedViewModel>().As<IMandatoryTabbedItem>();

            // Ten optional tab items follow. Only the card tab is shared and named; the rest are
            // rebuilt on every collection resolve.
            builder.RegisterType<FavoriteItemTabbedViewModel>().As<IOptionalTabbedItem>();
            builder.RegisterType<CouponTabbedViewModel>().As<IOptionalTabbedItem>();
            builder.RegisterType<WishListTabbedViewModel>().As<IOptionalTabbedItem>();
            // Named and shared, so a lookup by the name "CardTabbedViewModel" and the
            // optional-item collection give the same instance.
            builder.RegisterType<CardTabbedViewModel>().As<IOptionalTabbedItem>().Named<CardTabbedViewModel>("CardTabbedViewModel").SingleInstance();
            builder.RegisterType<ProfileTabbedViewModel>().As<IOptionalTabbedItem>();
            builder.RegisterType<FeedbackTabbedViewModel>().As<IOptionalTabbedItem>();
            builder.RegisterType<AboutTabbedViewModel>().As<IOptionalTabbedItem>();
            builder.RegisterType<InfoTabbedViewModel>().As<IOptionalTabbedItem>();
            builder.RegisterType<LoginTabbedViewModel>().As<IOptionalTabbedItem>();
            builder.RegisterType<PricecheckerTabbedViewModel>().As<IOptionalTabbedItem>();

            // Returns whatever ViewNavigation.Instance holds at resolve time instead of letting
            // the container build an instance.
            builder.Register(_ => ViewNavigation.Instance).As<IViewNavigation>();

            // Registered under its own concrete type only, as one shared instance.
            builder.RegisterType<RemoteProvider>().As<RemoteProvider>().SingleInstance();

            // A new time provider is created on each resolve.
            builder.RegisterType<TimeProvider>().As<ITimeProvider>();
        }
    }
}
