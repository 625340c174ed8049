using Autofac;
using System;

namespace Loyalty.Mobile.Providers
{
    /// <summary>
    /// Является обёрткой над autofac контейнером для использования в xaml.
    /// </summary>
    public class ServiceProvider
    {
        private static ServiceProvider _instance;

        /// <summary>
        /// Created on first access. LifetimeScope must be assigned before Resolve, which prefers a
        /// registration named after the type's short name over the default one.
        /// </summary>
        public static ServiceProvider Instance =>
            _instance ?? (_instance = new ServiceProvider());

        /// <summary>
        /// Возвращает или задает контекст зарезервированного контейнера.
        /// </summary>
        public ILifetimeScope LifetimeScope { get; set; }

        private ServiceProvider()
        {
        }

        /// <summary>
        /// Разрешает тип.
        /// </summary>
        /// <param name="type"> Тип. </param>
        /// <returns> Экземпляр. </returns>
        public object Resolve(Type type) =>
            LifetimeScope.IsRegisteredWithName(type.Name, type) ?
                LifetimeScope.ResolveNamed(type.Name, type) :
                LifetimeScope.Resolve(type);
    }
}
