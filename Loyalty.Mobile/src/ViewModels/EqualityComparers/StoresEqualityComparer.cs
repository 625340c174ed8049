/*
 * Treats two store view models as equal when their Id values match, so sets and lookups ignore
 * every other property.
 */
using System.Collections.Generic;
using Loyalty.Mobile.ViewModels.Stores;

namespace Loyalty.Mobile.ViewModels.EqualityComparers
{
    public class StoresEqualityComparer : IEqualityComparer<StoreViewModel>
    {
        public bool Equals(StoreViewModel x, StoreViewModel y)
        {
            return x.Id == y.Id;
        }

        public int GetHashCode(StoreViewModel obj)
        {
            return obj.Id.GetHashCode();
        }
    }
}
