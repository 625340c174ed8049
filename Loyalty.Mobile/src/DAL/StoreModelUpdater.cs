/*
 * Merges a stored store into its incoming copy: the favorite flag always comes from the stored
 * one, while area and locality ids are kept only when the incoming copy has zero.
 */
using Loyalty.Mobile.DAL.Model;
using Loyalty.Mobile.DAL.Model.Abstract;

namespace Loyalty.Mobile.DAL
{
    public class StoreModelUpdater : IUpdater<StoreModel>
    {
        public void Update(StoreModel existing, StoreModel target)
        {
            target.IsFavorite = existing.IsFavorite;

            if(existing.AreaId > 0 && target.AreaId == 0)
            {
                target.AreaId = existing.AreaId;
            }
            if (existing.LocalityId > 0 && target.LocalityId == 0)
            {
                target.LocalityId = existing.LocalityId;
            }
        }
    }
}
