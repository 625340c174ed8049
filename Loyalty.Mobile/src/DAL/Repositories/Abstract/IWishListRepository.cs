/*
 * Wish-list contract WishListRepository implements: update by Id through an Action, save returning
 * the Id, list all and remove.
 */
using Loyalty.Mobile.DAL.Model;
using System;
using System.Collections.Generic;

namespace Loyalty.Mobile.DAL.Repositories.Abstract
{
    public interface IWishListRepository
    {
        void UpdateWish(long? id, Action<WishListGoodModel> action);

        long SaveWish(WishListGoodModel wish);

        IEnumerable<WishListGoodModel> FindAll();

        void Remove(WishListGoodModel item);
    }
}
