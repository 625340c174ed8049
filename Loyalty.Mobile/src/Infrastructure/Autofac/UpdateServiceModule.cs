/*
 * Registers the update services and their helpers in Autofac, mostly as container-wide singletons.
 * Many use property injection with circular dependencies allowed, so services that need each other
 * can still be built. Autofac constructs each one first and fills its public properties
 * afterwards.
 */
using Autofac;
using Loyalty.Mobile.Infrastructure.DataIteration;
using Loyalty.Mobile.Services;
using Loyalty.Mobile.Services.Abstract;
using Loyalty.Mobile.Services.Transactions;

namespace Loyalty.Mobile.Infrastructure.Autofac
{
    /// <summary>
    /// Модуль регистрации UpdateService'ов
    /// </summary>
    public class UpdateServiceModule : Module
    {
        /// <inheritdoc />
        protected override void Load(ContainerBuilder builder)
        {
            base.Load(builder);
            // Because properties are filled after construction, injected properties are still null
            // inside constructors and must not be used there.
            builder.RegisterType<CardUpdateService>().PropertiesAutowired(PropertyWiringOptions.AllowCircularDependencies).SingleInstance();
            builder.RegisterType<GiftsUpdateService>().PropertiesAutowired(PropertyWiringOptions.AllowCircularDependencies).SingleInstance();
            builder.RegisterType<IndicatorUpdateService>().PropertiesAutowired(PropertyWiringOptions.AllowCircularDependencies).SingleInstance();
            // Calling As replaces the default self-registration, so this service can be resolved
            // only as IStoreUpdateService.
            builder.RegisterType<StoreUpdateService>().PropertiesAutowired(PropertyWiringOptions.AllowCircularDependencies).SingleInstance().As<IStoreUpdateService>();
            builder.RegisterType<PropertyUpdateService>().As<IPropertyUpdateService>().PropertiesAutowired(PropertyWiringOptions.AllowCircularDependencies).SingleInstance();
            builder.RegisterType<NotificationUpdateService>().As<INotificationUpdateService>().PropertiesAutowired(PropertyWiringOptions.AllowCircularDependencies).SingleInstance();
            
            builder.RegisterType<PointUpdateService>().PropertiesAutowired(PropertyWiringOptions.AllowCircularDependencies).SingleInstance();
            // There is no property wiring here, so this singleton gets its dependencies through
            // its constructor only.
            builder.RegisterType<AdvertisementDataUpdateService>().SingleInstance();
            builder.RegisterType<OneTimeCodeUpdateService>().PropertiesAutowired(PropertyWiringOptions.AllowCircularDependencies).SingleInstance();

            builder.RegisterType<FcmService>().SingleInstance();
            // No lifetime is set, so each resolution returns a new instance. The same default
            // applies to the migration service and to the transaction and feedback services below.
            builder.RegisterType<DataIterationService>().As<IDataIterationService>();
            builder.RegisterType<NotificationChapterService>().As<IChapterService>().SingleInstance();
            builder.RegisterType<DataMigrationService>();

            builder.RegisterType<AreaUpdateService>().PropertiesAutowired(PropertyWiringOptions.AllowCircularDependencies).SingleInstance();
            builder.RegisterType<LocalityUpdateService>().PropertiesAutowired(PropertyWiringOptions.AllowCircularDependencies).SingleInstance();
            builder.RegisterType<SettingsUpdateService>().PropertiesAutowired(PropertyWiringOptions.AllowCircularDependencies).As<ISettingsUpdateService>().SingleInstance();
            builder.RegisterType<LoyaltyUrlUpdateService>().As<IUrlUpdateService>().SingleInstance();
            builder.RegisterType<UserPreferencesUpdateService>().As<IUserPreferencesUpdateService>().SingleInstance();

            builder.RegisterType<BonusTransactionService>();
            builder.RegisterType<BuyTransactionService>();
            // Properties are injected into each new instance created on resolution.
            builder.RegisterType<FeedbackResonUpdateService>().PropertiesAutowired(PropertyWiringOptions.AllowCircularDependencies);
            // Both data-iteration classes are singletons registered by concrete type only.
            builder.RegisterType<DataIteration_27012020>().SingleInstance();
            builder.RegisterType<DataIteration_30042020>().SingleInstance();

        }
    }
}
