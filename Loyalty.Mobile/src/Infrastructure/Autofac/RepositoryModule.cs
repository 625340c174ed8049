/*
 * Registers the data-access layer in Autofac: repositories, updaters for the card, store and
 * notification models, and the feedback reason repository. Most are singletons exposed through an
 * interface, so every consumer of that interface shares one instance.
 */
using Autofac;
using Loyalty.Mobile.DAL;
using Loyalty.Mobile.DAL.Model;
using Loyalty.Mobile.DAL.Model.Abstract;
using Loyalty.Mobile.DAL.Repositories;
using Loyalty.Mobile.DAL.Repositories.Abstract;

namespace Loyalty.Mobile.Infrastructure.Autofac
{

    /// <summary>
    /// Модуль регистрации репозиториев
    /// </summary>
    public class RepositoryModule : Module
    {

        /// <inheritdoc />
        protected override void Load(ContainerBuilder builder)
        {
            base.Load(builder);
            // The first resolution creates the repository and the root container keeps it from
            // then on. Any dependency it takes is held for the container's whole lifetime.
            builder.RegisterType<CardRepository>().As<ICardRepository>().SingleInstance();
            builder.RegisterType<IndicatorRepository>().As<IIndicatorRepository>().SingleInstance();
            builder.RegisterType<NotificationRepository>().As<INotificationRepository>().SingleInstance();
            // There is no As here, so this repository can be resolved only by its concrete type.
            builder.RegisterType<MigrationRepository>().SingleInstance();
            builder.RegisterType<StoreRepository>().As<IStoreRepository>().SingleInstance();
            builder.RegisterType<StorePropertyRepository>().As<IStorePropertyRepository>().SingleInstance();
            builder.RegisterType<PresetStorePropertyRepository>().As<IPresetStorePropertyRepository>().SingleInstance();
            builder.RegisterType<WishListRepository>().As<IWishListRepository>().SingleInstance();
            builder.RegisterType<OneTimeCodeRepository>().As<IOneTimeCodeRepository>().SingleInstance();
            builder.RegisterType<AreaRepository>().As<IAreaRepository>().SingleInstance();
            builder.RegisterType<LocalityRepository>().As<ILocalityRepository>().SingleInstance();
            builder.RegisterType<LocalityRepository>().As<ILocalityRepository>().SingleInstance();
            // Updaters are registered under closed generic interfaces, so a request for
            // IUpdater<StoreModel> returns StoreModelUpdater.
            builder.RegisterType<CardModelUpdater>().As<IUpdater<CardModel>>().SingleInstance();
            builder.RegisterType<StoreModelUpdater>().As<IUpdater<StoreModel>>().SingleInstance();
            builder.RegisterType<NotificationModelUpdater>().As<IUpdater<NotificationModel>>().SingleInstance();
            // No lifetime is given, so Autofac's default applies: each resolution creates a new
            // instance, reachable only by its concrete type.
            builder.RegisterType<FeedbackReasonRepository>();
        }

    }

}
