// Stand-in for the Shiny packages (Shiny.Core + Shiny.Notifications, not served here): the startup,
// ShinyHost.Resolve and the local-notification members the app calls. The device's notification
// tray is a plain stand-in: sent notifications are printed.
using System;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using Shiny.Notifications;

namespace Shiny
{
    /// <summary>The platform the services are built for (nothing is read from it here).</summary>
    public interface IPlatform
    {
    }

    /// <summary>The app's startup: registers the services ShinyHost.Resolve hands out.</summary>
    public abstract class ShinyStartup
    {
        public abstract void ConfigureServices(IServiceCollection services, IPlatform platform);
    }

    public static class ShinyHost
    {
        static IServiceProvider services;

        /// <summary>
        /// Builds the services from the startup. The host calls it when the application starts
        /// (on Android, from ShinyOnCreate).
        /// </summary>
        public static void Init(ShinyStartup startup, IPlatform platform = null)
        {
            var collection = new ServiceCollection();
            startup.ConfigureServices(collection, platform);
            services = collection.BuildServiceProvider();
        }

        /// <summary>The registered service of type T; throws before Init or when none is registered.</summary>
        public static T Resolve<T>()
        {
            if (services == null)
                throw new InvalidOperationException("ShinyHost.Init has not been called.");
            return services.GetRequiredService<T>();
        }
    }

    public enum AccessState
    {
        Unknown,
        Denied,
        Available
    }

    public static class NotificationServiceCollectionExtensions
    {
        /// <summary>Registers the one INotificationManager.</summary>
        public static void UseNotifications(this IServiceCollection services) =>
            services.AddSingleton<INotificationManager, DeviceNotificationManager>();
    }
}

namespace Shiny.Notifications
{
    public class Notification
    {
        public int Id { get; set; }

        public string Title { get; set; }

        public string Message { get; set; }
    }

    public interface INotificationManager
    {
        Task<AccessState> RequestAccess();

        Task Send(Notification notification);
    }

    /// <summary>
    /// The device's notification tray: access is always there; each sent notification is printed
    /// on standard output.
    /// </summary>
    public class DeviceNotificationManager : INotificationManager
    {
        public Task<AccessState> RequestAccess() => Task.FromResult(AccessState.Available);

        public Task Send(Notification notification)
        {
            Console.WriteLine($"[notification {notification.Id}] {notification.Title}: {notification.Message}");
            return Task.CompletedTask;
        }
    }
}
