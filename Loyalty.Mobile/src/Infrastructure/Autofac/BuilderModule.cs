/*
 * Autofac module that registers InfoPropertiesBuilder as a single instance, so every resolve from
 * the container gets the same object.
 */
using Autofac;
using Loyalty.Mobile.ViewModels.Builders;

namespace Loyalty.Mobile.Infrastructure.Autofac
{
    public class BuilderModule : Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            base.Load(builder);

            builder.RegisterType<InfoPropertiesBuilder>().SingleInstance();
        }
    }
}
