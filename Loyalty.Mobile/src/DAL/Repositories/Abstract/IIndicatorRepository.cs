/*
 * Repository of IndicatorModel records that adds nothing to IRepository.
 */
using Loyalty.Mobile.DAL.Model;

namespace Loyalty.Mobile.DAL.Repositories.Abstract
{
    public interface IIndicatorRepository : IRepository<IndicatorModel>
    {
    }
}
