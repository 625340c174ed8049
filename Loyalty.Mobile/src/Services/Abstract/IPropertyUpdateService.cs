/*
 * Declares two store-property loads keyed by a long store id, one named local and one remote, each
 * yielding StorePropertyViewModel items, plus an IMapper.
 */
using Loyalty.Mobile.ViewModels.Stores;
using AutoMapper;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Loyalty.Mobile.Services.Abstract
{
    public interface IPropertyUpdateService
    {
        Task<IEnumerable<StorePropertyViewModel>> UpdateLocallyAsync(long storeId);
        Task<IEnumerable<StorePropertyViewModel>> UpdateRemotelyAsync(long storeId);
        IMapper Mapper { get; }
    }
}
