/*
 * Shared contract for repositories of IEntity models: remove, lookup by nullable Id, predicate
 * search, list all and Synchronize.
 */
using System.Collections.Generic;
using Loyalty.Mobile.DAL.Model.Abstract;

namespace Loyalty.Mobile.DAL.Repositories
{
    public interface IRepository<T> where T : IEntity
    {
        void Remove(T item);

        T FindByID(long? id);

        IEnumerable<T> Find(System.Func<T, bool> predicate);

        IEnumerable<T> FindAll();

        IEnumerable<T> Synchronize(IEnumerable<T> items);
    }
}
