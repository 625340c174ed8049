/*
 * Wraps an Autofac lifetime scope so that callers can get any registered service through
 * IServiceResolver without depending on Autofac themselves.
 */
using Autofac;
using Autofac.Features.ResolveAnything;
using Loyalty.Mobile.Services.Abstract;
using Loyalty.Mobile.ViewModels.Abstract;

namespace Loyalty.Mobile.Services
{
    public class ServiceResolver: IServiceResolver
    {
        ILifetimeScope mLifetimeScope;

        public ServiceResolver(ILifetimeScope lifetimeScope)
        {
            mLifetimeScope = lifetimeScope;
        }

        public T Resolve<T>() => mLifetimeScope.Resolve<T>();
       
    }
}
