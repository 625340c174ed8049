/*
 * Wish-list storage on the Repository base; both writes go straight to the connection with
 * InsertOrReplace, which replaces a row with the same Id.
 */
using Loyalty.Mobile.DAL.Model;
using Loyalty.Mobile.DAL.Repositories.Abstract;
using Loyalty.Mobile.Services.Abstract;
using System;

namespace Loyalty.Mobile.DAL.Repositories
{
    public class WishListRepository : Repository<WishListGoodModel>, IWishListRepository
    {
        public WishListRepository(IDbService dbProvider) : base(dbProvider) { }

        /// <summary>
        /// Loads the wish, lets the action change it in place, then writes it back; a null action
        /// rewrites the row unchanged.
        /// </summary>
        public virtual void UpdateWish(long? id, Action<WishListGoodModel> action)
        {
            var wish = FindByID(id);

            action?.Invoke(wish);

            mDbProvider.Connection.InsertOrReplace(wish);
        }

        /// <summary>
        /// Returns the Id after the write; with AutoIncrement sqlite-net fills it on insert, and a
        /// still-null Id makes .Value throw.
        /// </summary>
        public virtual long SaveWish(WishListGoodModel wish)
        {
            mDbProvider.Connection.InsertOrReplace(wish);
            return wish.Id.Value;
        }
    }
}
