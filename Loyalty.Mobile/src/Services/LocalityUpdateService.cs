/*
 * Provides the localities of an area, read from the local repository or fetched from the loyalty
 * server. `GetLocally` reads the stored localities for an area id and puts a "not specified" entry
 * first. `GetRemotlyAsync` fetches the area's localities and stamps each model with the requested
 * area id. It then passes the models to the repository's `UpdateWith` with a filter on that same
 * area, and maps the repository's result to the caller-chosen type `T`.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Loyalty.Mobile.DAL.Model;
using Loyalty.Mobile.DAL.Repositories.Abstract;
using Loyalty.Mobile.Providers;
using Loyalty.Mobile.Services.Abstract;
using Loyalty.Mobile.ViewModels;
using Loyalty.Mobile.ViewModels.Abstract;
using Loyalty.Mobile.ViewModels.Extensions;

namespace Loyalty.Mobile.Services
{
    public class LocalityUpdateService : UpdateService
    {
        private ILocalityRepository _localityRepository;

        public LocalityUpdateService(
            IRemoteDataService remoteDataService,
            ICustomerProvider customerProvider,
            ILoyaltyCredentialsProvider loyaltyCredentialsProvider,
            ILocalityRepository localityRepository,
            RemoteProvider remoteProvider)
            : base(remoteDataService, customerProvider, loyaltyCredentialsProvider, remoteProvider)
        {
            _localityRepository = localityRepository;
        }

        public Task<IEnumerable<LocalityItemViewModel>> GetLocally(long areaId)
        {
            return Task.Run(() =>
            {
                // Only localities whose `AreaId` matches the requested area are read.
                var localities = _localityRepository.Find(x => x.AreaId == areaId);
                var resultLocalities = Mapper.Map<IEnumerable<LocalityItemViewModel>>(localities).ToList();
                // The placeholder always sits at index 0, so the list is never empty even when no
                // localities are stored.
                resultLocalities.Insert(0, new NotSpecifiedLocalityItemViewModel());

                return resultLocalities.AsEnumerable();
            });
        }

        public async Task<IEnumerable<T>> GetRemotlyAsync<T>(long areaId)
        {
            var token = await _loyaltyCredentialsProvider.GetTokenAsync()
                .ConfigureAwait(false);

            // The request is wrapped in `WithTryAsync`.
            var dtos = await CommonFuncExtentions.WithTryAsync(() =>
                _remoteDataService.GetLocality(
                    areaId,
                    _loyaltyCredentialsProvider.Url,
                    token,
                    _customerProvider.ApplicationId,
                    System.Threading.CancellationToken.None)
            ).ConfigureAwait(false);

            // A null reply returns an empty sequence without touching the repository.
            if (dtos == null)
            {
                return Enumerable.Empty<T>();
            }

            return await Task.Run<IEnumerable<T>>(async () =>
            {
                var locatlities = Mapper.Map<IEnumerable<LocalityModel>>(dtos);
                if (locatlities != null && locatlities.Any())
                {
                    // Each model gets the requested `areaId`, so the filter passed to `UpdateWith`
                    // below matches the records being written.
                    locatlities.ToList().ForEach(x => x.AreaId = areaId);
                }

                // Reached even when the mapping is empty.
                var actualLocalities = await _localityRepository.UpdateWith(locatlities, x => x.AreaId == areaId);

                // `T` is chosen by the caller, so a mapping must exist from `LocalityModel` to
                // `T`.
                return Mapper.Map<IEnumerable<T>>(actualLocalities);

            }).ConfigureAwait(false);
        }
    }
}
