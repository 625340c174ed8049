/*
 * Exposes one Activate call with no inputs or result.
 */
namespace Loyalty.Mobile.Services.Abstract
{
    public interface IMetricaService
    {
        void Activate();
    }
}
