/*
 * Registers an AutoMapper IMapper in Autofac, built from fifteen profiles, along with the profile
 * classes that the mapper factory takes from the container. The factory runs on the first
 * resolution of IMapper in a lifetime scope. It resolves eight profiles through the component
 * context, lets AutoMapper construct the other seven itself, and compiles all of them into one
 * configuration. Autofac resolves lazily, so the profile registrations placed after the factory
 * still apply when it runs.
 */
using Autofac;
using Loyalty.Mobile.Infrastructure.Mapper;
using AutoMapper;

namespace Loyalty.Mobile.Infrastructure.Autofac
{
    /// <summary>
    /// Модуль реестистрации профилей AutoMapper
    /// </summary>
    public class MapperProfileModule : Module
    {

        /// <inheritdoc />
        protected override void Load(ContainerBuilder builder)
        {
            base.Load(builder);
            // Because of InstancePerLifetimeScope, every new lifetime scope runs this delegate
            // again, builds a fresh MapperConfiguration, and shares the resulting mapper with
            // everything resolved in that scope.
            builder.Register(c =>
            {
                var config = new MapperConfiguration(cfg =>
                {
                    // Only public methods map: newer runtimes' LINQ has private generic extension
                    // methods whose constraints AutoMapper 9 cannot meet when it scans them.
                    cfg.ShouldMapMethod = m => m.IsPublic;
                    // Profiles taken from the context must be registered further down, or
                    // resolving IMapper fails. Resolving them here lets Autofac inject their
                    // dependencies.
                    cfg.AddProfile(c.Resolve<UserPropertiesProfile>());
                    cfg.AddProfile(c.Resolve<FavoriteCategoriesProfile>());
                    cfg.AddProfile(c.Resolve<StoreProfile>());
                    cfg.AddProfile(c.Resolve<BonusProfile>());
                    cfg.AddProfile(c.Resolve<BuyProfile>());
                    cfg.AddProfile(c.Resolve<NotificationProfile>());
                    cfg.AddProfile(c.Resolve<WishListProfile>());
                    cfg.AddProfile(c.Resolve<PricecheckerProfile>());
                    // These generic overloads make AutoMapper create each profile through its
                    // parameterless constructor, so these profiles get nothing from the container.
                    cfg.AddProfile<CardProfile>();
                    cfg.AddProfile<IndicatorProfile>();
                    cfg.AddProfile<OneTimeCodeProfile>();
                    cfg.AddProfile<AreaProfile>();
                    cfg.AddProfile<LocalityProfile>();
                    cfg.AddProfile<SettingsProfile>();
                    cfg.AddProfile<FeedbackProfile>();
                });

                return config.CreateMapper();
            }).As<IMapper>().InstancePerLifetimeScope();
            
            builder.RegisterType<UserPropertiesProfile>().SingleInstance();
            builder.RegisterType<FavoriteCategoriesProfile>().SingleInstance();
            builder.RegisterType<StoreProfile>().SingleInstance();
            builder.RegisterType<NotificationProfile>().SingleInstance();
            // This profile is scoped rather than single, so each scope's mapper uses that scope's
            // profile instance. Its properties are set after construction, which lets a dependency
            // cycle through it close.
            builder.RegisterType<WishListProfile>().PropertiesAutowired(PropertyWiringOptions.AllowCircularDependencies).InstancePerLifetimeScope();
            builder.RegisterType<BonusProfile>().SingleInstance();
            builder.RegisterType<BuyProfile>().SingleInstance();
            builder.RegisterType<PricecheckerProfile>().SingleInstance();
            builder.RegisterType<FeedbackProfile>().SingleInstance();
        }

    }

}
