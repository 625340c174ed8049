/*
 * Keeps a single one-time code: UpdateCode clears every stored code and then inserts the given
 * one, so after the call the table holds only that row.
 */
using Loyalty.Mobile.DAL.Model;
using Loyalty.Mobile.DAL.Repositories.Abstract;
using Loyalty.Mobile.Services.Abstract;

namespace Loyalty.Mobile.DAL.Repositories
{
    public class OneTimeCodeRepository : Repository<OneTimeCodeModel>, IOneTimeCodeRepository
    {
        public OneTimeCodeRepository(IDbService dbProvider) : base(dbProvider)
        {
        }

        public void UpdateCode(OneTimeCodeModel model)
        {
            mDbProvider.Connection.DeleteAll<OneTimeCodeModel>();
            mDbProvider.Connection.Insert(model);
        }
    }
}
