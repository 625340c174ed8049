/*
 * Builds the app's Autofac container from six modules plus any registrations added in
 * RegisterDependencies, then opens one lifetime scope from it. That scope is kept in
 * ResolvingScope and also published through ServiceProvider.Instance, so code outside the
 * container can resolve from it.
 */
using Autofac;
using Loyalty.Mobile.Providers;

namespace Loyalty.Mobile.Infrastructure.Autofac
{
    public class AutofacFactory
    {
        public ILifetimeScope ResolvingScope { get; }

        public AutofacFactory()
        {
            var builder = new ContainerBuilder();

            builder.RegisterModule<RepositoryModule>();
            builder.RegisterModule<UpdateServiceModule>();
            builder.RegisterModule<ViewModelModule>();
            builder.RegisterModule<BuilderModule>();
            builder.RegisterModule<DependencyServiceModule>();
            builder.RegisterModule<MapperProfileModule>();

            // Runs before Build, so a subclass overriding this method can add or replace
            // registrations.
            RegisterDependencies(builder);

            var container = builder.Build();

            ResolvingScope = container.BeginLifetimeScope();

            ServiceProvider.Instance.LifetimeScope = ResolvingScope;
        }

        protected virtual void RegisterDependencies(ContainerBuilder builder)
        {
            // The lambda runs only at resolve time, after the constructor has assigned
            // ResolvingScope, so it returns the scope opened there.
            builder.Register(c =>
            {
                return ResolvingScope;
            }).As<ILifetimeScope>().SingleInstance();
        }
    }
}
