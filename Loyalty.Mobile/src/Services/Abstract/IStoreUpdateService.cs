/*
 * Loads stores as StoreViewModel lists by scope: all stores, user location, area, locality or
 * favourites. The full list has local and remote variants, and favourite flags are set per store
 * id. StoresUpdated carries a StoreUpdatedEventArg, while StoreFavoriteStatusChanged carries no
 * data.
 */
using Loyalty.Mobile.ViewModels.Args;
using Loyalty.Mobile.ViewModels.Stores;
using AutoMapper;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Loyalty.Mobile.Services.Abstract
{
    public interface IStoreUpdateService
    {
        event EventHandler<StoreUpdatedEventArg> StoresUpdated;
        event EventHandler StoreFavoriteStatusChanged;

        IMapper Mapper { get; }

        Task<IEnumerable<StoreViewModel>> GetAllStoresLocallyAsync();

        Task<IEnumerable<StoreViewModel>> GetAllStoresRemotelyAsync();
        
        /// <summary>
        /// Returns a bare Task, so no store list comes back to the caller.
        /// </summary>
        Task GetNonAccountBasedStoresAsync();

        Task<IEnumerable<StoreViewModel>> GetAllAsync(bool sameLocationUpdate);

        /// <summary>
        /// Both ids are optional and default to null, and sameLocationUpdate defaults to false. The
        /// area and locality variants below require their id and the flag.
        /// </summary>
        Task<IEnumerable<StoreViewModel>> GetByUserLocationAsync(long? areaId = null, long? localityId = null, bool sameLocationUpdate = false);

        Task<IEnumerable<StoreViewModel>> GetByAreaAsync(long areaId, bool sameLocationUpdate);

        Task<IEnumerable<StoreViewModel>> GetByLocalityAsync(long localityId, bool sameLocationUpdate);

        void SetStoreFavoriteStatus(long id, bool isFavorite);

        Task<IEnumerable<StoreViewModel>> GetFavoriteStoresAsync(bool shouldRaiseUpdatedEvent);
    }
}
