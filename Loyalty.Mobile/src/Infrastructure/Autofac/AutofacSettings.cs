/*
 * Holds one process-wide IsDemo flag that any code can read or set through a static property.
 */
namespace Loyalty.Mobile.Infrastructure.Autofac
{
    public static class AutofacSettings
    {
        public static bool IsDemo { get; set; }
    }
}
