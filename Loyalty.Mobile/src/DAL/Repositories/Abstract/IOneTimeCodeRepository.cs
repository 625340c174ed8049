/*
 * One-time code repository with an UpdateCode that takes a whole model.
 */
using Loyalty.Mobile.DAL.Model;

namespace Loyalty.Mobile.DAL.Repositories.Abstract
{
    public interface IOneTimeCodeRepository : IRepository<OneTimeCodeModel>
    {
        void UpdateCode(OneTimeCodeModel model);
    }
}
