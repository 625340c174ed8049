/*
 * Area repository with no members of its own; it just hands the database service to the generic
 * base.
 */
using Loyalty.Mobile.DAL.Model;
using Loyalty.Mobile.DAL.Repositories.Abstract;
using Loyalty.Mobile.Services.Abstract;

namespace Loyalty.Mobile.DAL.Repositories
{
    public class AreaRepository : Repository<AreaModel>, IAreaRepository
    {
        public AreaRepository(IDbService dbProvider) : base(dbProvider)
        { }
    }
}
