/*
 * Provides the properties of one store as view models, either from the local repository alone or
 * after refreshing them from the server. UpdateRemotelyAsync fetches the list and records each
 * item's server order in Position. It then hands the list to the repository's per-store update and
 * returns the models that update gives back. UpdateLocallyAsync only reads the stored rows.
 */
using AutoMapper;
using Loyalty.Mobile.DAL.Model;
using Loyalty.Mobile.DAL.Repositories.Abstract;
using Loyalty.Mobile.Providers;
using Loyalty.Mobile.Services.Abstract;
using Loyalty.Mobile.ViewModels.Abstract;
using Loyalty.Mobile.ViewModels.Extensions;
using Loyalty.Mobile.ViewModels.Stores;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Loyalty.Mobile.Services
{
    public class PropertyUpdateService : UpdateService, IPropertyUpdateService
    {
        private IStorePropertyRepository _propertyRepository;

        public PropertyUpdateService(
            IRemoteDataService remoteDataService,
            ICustomerProvider customerProvider,
            ILoyaltyCredentialsProvider loyaltyCredentialsProvider,
            IStorePropertyRepository propertyRepository,
            RemoteProvider remoteProvider) : base(remoteDataService, customerProvider, loyaltyCredentialsProvider, remoteProvider)
        {
            _propertyRepository = propertyRepository;
        }

        public async Task<IEnumerable<StorePropertyViewModel>> UpdateLocallyAsync(long storeId)
        {
            return await GetLocalProperties(storeId);
        }

        public async Task<IEnumerable<StorePropertyViewModel>> UpdateRemotelyAsync(long storeId)
        {
            var token = await _loyaltyCredentialsProvider.GetTokenAsync().ConfigureAwait(false);

            // An error from the fetch is rethrown, so a failed request ends the method before the
            // repository is touched.
            var propertyDtos = await CommonFuncExtentions.WithTryAsync(
                () =>
                {
                    return _remoteDataService.GetStoreProperties(
                                storeId,
                                _loyaltyCredentialsProvider.Url,
                                token,
                                _customerProvider.ApplicationId);
                },
                null,
                (ex) =>
                {
                    throw ex;
                }).ConfigureAwait(false);

            // Mapping and the repository update run on the thread pool to keep that work off the
            // caller.
            return await Task.Run(() =>
            {
                // Select is lazy, so Position is written while Mapper enumerates the sequence. For
                // example, three DTOs A, B and C get positions 0, 1 and 2 in that order.
                var positionedDtos = propertyDtos.Select((x, i) =>
                {
                    x.Position = i;

                    return x;
                });

                var models = Mapper.Map<IEnumerable<StorePropertyModel>>(positionedDtos);

                var updatedModels = _propertyRepository.UpdateProperiesByStoreId(storeId, models);

                return Mapper.Map<List<StorePropertyViewModel>>(updatedModels.ToList());
            }).ConfigureAwait(false);
        }

        private Task<IEnumerable<StorePropertyViewModel>> GetLocalProperties(long storeId)
        {
            return Task.Run<IEnumerable<StorePropertyViewModel>>(() =>
            {
                // Selects rows whose StoreId equals the argument and copies them into a list
                // before mapping.
                var models = _propertyRepository.Find(x => x.StoreId.Equals(storeId));

                return Mapper.Map<List<StorePropertyViewModel>>(models.ToList());
            });
        }
    }
}
