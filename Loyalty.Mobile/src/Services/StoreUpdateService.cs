/*
 * Each remote method passes UpdateAsync three things. The first is a request delegate. The second
 * is a tag action that stamps the requested area or locality on every mapped StoreModel. The third
 * is a scope predicate that tells the repository which stored stores the load replaces. The store
 * repository is the shared state: local reads and the favourites query come from it without a
 * server call. StoresUpdated carries the resulting list to listeners, and
 * StoreFavoriteStatusChanged only signals that listeners should re-read.
 */
using Loyalty.Mobile.DAL.Model;
using Loyalty.Mobile.DAL.Repositories.Abstract;
using Loyalty.Mobile.Providers;
using Loyalty.Mobile.Services.Abstract;
using Loyalty.Mobile.Services.DTOs;
using Loyalty.Mobile.ViewModels.Abstract;
using Loyalty.Mobile.ViewModels.Args;
using Loyalty.Mobile.ViewModels.Stores;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Loyalty.Mobile.Services
{
    /// <summary>
    /// Loads stores from the server into the store repository, tagged with the area or locality
    /// they were asked for, and raises StoresUpdated with the stores of that choice. Without an
    /// account the stores come from the bundled static stores file.
    /// </summary>
    public class StoreUpdateService : UpdateService, IStoreUpdateService
    {
        private readonly IStoreRepository _storeRepository;
        private readonly IBuildInfoService _buildInfoService;

        public event EventHandler<StoreUpdatedEventArg> StoresUpdated;
        public event EventHandler StoreFavoriteStatusChanged;

        public StoreUpdateService(
            IRemoteDataService remoteDataService,
            ICustomerProvider customerProvider,
            ILoyaltyCredentialsProvider loyaltyCredentialsProvider,
            IStoreRepository storeRepository,
            IBuildInfoService buildInfoService,
            RemoteProvider remoteProvider)
            : base(remoteDataService, customerProvider, loyaltyCredentialsProvider, remoteProvider)
        {
            _storeRepository = storeRepository;
            _buildInfoService = buildInfoService;
        }

        public Task<IEnumerable<StoreViewModel>> GetAllStoresLocallyAsync()
        {
            // Task.Run moves the synchronous repository read off the caller's thread; every stored
            // store is returned, whatever its area or locality.
            return Task.Run(() => Mapper.Map<IEnumerable<StoreViewModel>>(_storeRepository.FindAll()));
        }

        public Task<IEnumerable<StoreViewModel>> GetAllStoresRemotelyAsync()
        {
            // With no tag and a scope that matches everything, the whole stored set is in scope,
            // and no StoresUpdated event is raised.
            return UpdateAsync((url, token, id) => _remoteDataService.GetAllStoresAsync(true, url, token, id, CancellationToken.None),
                x => { }, x => true, false, false);
        }

        /// <summary>
        /// Reads the static stores file (a JSON list of stores) and raises StoresUpdated with it.
        /// </summary>
        public async Task GetNonAccountBasedStoresAsync()
        {
            // When the resource is missing, the method returns quietly without raising any event.
            if (!_buildInfoService.IsResourceExist(Constants.cStaticStoresFileName))
                return;

            string json;
            // Disposing the reader also disposes the resource stream.
            using (var reader = new StreamReader(_buildInfoService.GetResourceStream(Constants.cStaticStoresFileName)))
                json = await reader.ReadToEndAsync().ConfigureAwait(false);

            // Static stores go straight to listeners; the repository is not touched, and
            // SameLocationUpdate keeps its default.
            var stores = Mapper.Map<IEnumerable<StoreViewModel>>(JsonConvert.DeserializeObject<IEnumerable<StoreDTO>>(json)).ToList();
            StoresUpdated?.Invoke(this, new StoreUpdatedEventArg { Stores = stores });
        }

        public Task<IEnumerable<StoreViewModel>> GetAllAsync(bool sameLocationUpdate)
        {
            // This is the same load as GetAllStoresRemotelyAsync, except that it raises
            // StoresUpdated with the caller's flag.
            return UpdateAsync((url, token, id) => _remoteDataService.GetAllStoresAsync(true, url, token, id, CancellationToken.None),
                x => { }, x => true, sameLocationUpdate);
        }

        /// <summary>
        /// The scope prefers the locality: localityId 7 replaces only stored stores with LocalityId
        /// 7; areaId 5 with no locality replaces those with AreaId 5; with both null, every stored
        /// store is in scope.
        /// </summary>
        public Task<IEnumerable<StoreViewModel>> GetByUserLocationAsync(long? areaId = null, long? localityId = null, bool sameLocationUpdate = false)
        {
            return UpdateAsync((url, token, id) => _remoteDataService.GetStoresByUserLocationAsync(true, url, token, id, CancellationToken.None),
                x =>
                {
                    // A null argument keeps the value the server mapped, so only a given id
                    // overrides it.
                    x.AreaId = areaId ?? x.AreaId;
                    x.LocalityId = localityId ?? x.LocalityId;
                },
                x => localityId.HasValue ? x.LocalityId == localityId : !areaId.HasValue || x.AreaId == areaId,
                sameLocationUpdate);
        }

        public Task<IEnumerable<StoreViewModel>> GetByAreaAsync(long areaId, bool sameLocationUpdate)
        {
            // Stores loaded for an area are stamped with it, so the scope of this and later area
            // loads can find them.
            return UpdateAsync((url, token, id) => _remoteDataService.GetStoresByAreaAsync(true, areaId, url, token, id, CancellationToken.None),
                x => x.AreaId = areaId, x => x.AreaId == areaId, sameLocationUpdate);
        }

        public Task<IEnumerable<StoreViewModel>> GetByLocalityAsync(long localityId, bool sameLocationUpdate)
        {
            // Stores loaded for a locality are stamped with it, so the scope of this and later
            // locality loads can find them.
            return UpdateAsync((url, token, id) => _remoteDataService.GetStoresByLocalityAsync(true, localityId, url, token, id, CancellationToken.None),
                x => x.LocalityId = localityId, x => x.LocalityId == localityId, sameLocationUpdate);
        }

        public void SetStoreFavoriteStatus(long id, bool isFavorite)
        {
            _storeRepository.SetStoreFavoriteStatus(id, isFavorite);
            // The event carries no data; subscribers must re-read the stores to see the change.
            StoreFavoriteStatusChanged?.Invoke(this, EventArgs.Empty);
        }

        public Task<IEnumerable<StoreViewModel>> GetFavoriteStoresAsync(bool shouldRaiseUpdatedEvent)
        {
            return Task.Run(() =>
            {
                // Favourites come from the repository only; no server call is made.
                var stores = Mapper.Map<IEnumerable<StoreViewModel>>(_storeRepository.Find(x => x.IsFavorite)).ToList();
                // The event is raised on the Task.Run thread, so subscribers that touch the UI
                // must marshal to the main thread.
                if (shouldRaiseUpdatedEvent)
                    StoresUpdated?.Invoke(this, new StoreUpdatedEventArg { Stores = stores });

                return stores.AsEnumerable();
            });
        }

        /// <summary>
        /// Replaces the stored stores that match the scope with the loaded ones; the favourite flag
        /// is kept by the repository.
        /// </summary>
        private async Task<IEnumerable<StoreViewModel>> UpdateAsync(Func<string, string, string, Task<IEnumerable<StoreDTO>>> requestFunc,
            Action<StoreModel> tag, Func<StoreModel, bool> scope, bool sameLocationUpdate, bool shouldRaiseUpdatedEvent = true)
        {
            // The token is fetched before each load, and the delegates receive url, token and
            // application id in that order.
            var token = await _loyaltyCredentialsProvider.GetTokenAsync().ConfigureAwait(false);
            var dtos = await requestFunc(_loyaltyCredentialsProvider.Url, token, _customerProvider.ApplicationId).ConfigureAwait(false);

            // A null answer is treated as no stores rather than failing.
            var models = Mapper.Map<List<StoreModel>>(dtos ?? Enumerable.Empty<StoreDTO>());
            // Tagging happens before UpdateWith so the saved models carry the area or locality
            // that the scope predicates of later calls test.
            models.ForEach(tag);

            // The list returned and sent to listeners is what the repository returns from
            // UpdateWith, not the raw downloaded stores.
            var stores = Mapper.Map<IEnumerable<StoreViewModel>>(_storeRepository.UpdateWith(models, scope)).ToList();
            if (shouldRaiseUpdatedEvent)
                StoresUpdated?.Invoke(this, new StoreUpdatedEventArg { Stores = stores, SameLocationUpdate = sameLocationUpdate });

            return stores;
        }
    }
}
