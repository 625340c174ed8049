/*
 * Indicator repository that adds nothing to the generic base apart from exposing its own
 * interface.
 */
using Loyalty.Mobile.DAL.Model;
using Loyalty.Mobile.DAL.Repositories.Abstract;
using Loyalty.Mobile.Services.Abstract;

namespace Loyalty.Mobile.DAL.Repositories
{
    public class IndicatorRepository : Repository<IndicatorModel>, IIndicatorRepository
    {
        public IndicatorRepository(IDbService dbProvider) : base(dbProvider)
        { }
    }
}
