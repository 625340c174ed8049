/*
 * Registers Shiny's local notification services during Shiny startup.
 */
using Microsoft.Extensions.DependencyInjection;
using Shiny;
using Shiny.Notifications;

namespace Loyalty.Mobile
{
    public class ShinyStartup : Shiny.ShinyStartup
    {
        public override void ConfigureServices(IServiceCollection services, IPlatform platform)
        {
            services.UseNotifications();
        }
    }
}
