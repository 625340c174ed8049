/*
 * Generic contract taking an existing and a target value of one type; StoreRepository passes one
 * to its base constructor.
 */
namespace Loyalty.Mobile.DAL.Model.Abstract
{
    public interface IUpdater<T>
    {
        void Update(T existing, T target);
    }
}
