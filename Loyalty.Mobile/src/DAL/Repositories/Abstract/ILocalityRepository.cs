/*
 * Locality repository with an async UpdateWith taking new models plus a predicate, like
 * IStoreRepository.UpdateWith but returning a Task.
 */
using Loyalty.Mobile.DAL.Model;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Loyalty.Mobile.DAL.Repositories.Abstract
{
    public interface ILocalityRepository : IRepository<LocalityModel>
    {
        Task<IEnumerable<LocalityModel>> UpdateWith(IEnumerable<LocalityModel> models, Func<LocalityModel, bool> predicate);
    }
}
