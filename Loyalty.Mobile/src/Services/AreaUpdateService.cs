/*
 * Provides the list of areas, read either from the local repository or fetched from the remote
 * service and synchronized into the repository. Each path maps area models to view models through
 * the shared AutoMapper Mapper. Each successful path puts a NotSpecifiedAreaItemViewModel at index
 * 0, so the "not specified" choice comes first in the list.
 */
using System;
using AutoMapper;
using Loyalty.Mobile.DAL.Repositories.Abstract;
using System.Collections.Generic;
using System.Threading.Tasks;
using Loyalty.Mobile.ViewModels;
using Loyalty.Mobile.ViewModels.Abstract;
using System.Linq;
using Loyalty.Mobile.Services.Abstract;
using Loyalty.Mobile.Services.DTOs;
using System.Threading;
using Loyalty.Mobile.Providers;
using Loyalty.Mobile.ViewModels.Extensions;

namespace Loyalty.Mobile.Services
{
    public class AreaUpdateService : UpdateService
    {
        IAreaRepository _areaRepository;

        public AreaUpdateService(
            IRemoteDataService remoteDataService,
            ICustomerProvider customerProvider,
            ILoyaltyCredentialsProvider loyaltyCredentialsProvider,
            IAreaRepository areaRepository,
            RemoteProvider remoteProvider)
            : base(remoteDataService, customerProvider, loyaltyCredentialsProvider, remoteProvider)
        {
            _areaRepository = areaRepository;
        }

        public Task<IEnumerable<AreaItemViewModel>> GetLocally()
        {
            // The repository read and the mapping run on a thread-pool thread, off the caller's
            // thread.
            return Task.Run(async () =>
            {
                var localModels =
                    _areaRepository
                    .FindAll()
                    .ToList();

                // Waits for the base class's mapper setup before the first Map call. The
                // repository read does not need the mapper, so it runs first.
                await _mapperInitializationTaskSource.Task;

                var viewModels =
                    Mapper
                    .Map<IEnumerable<AreaItemViewModel>>(localModels)
                    .ToList();

                viewModels.Insert(0, new NotSpecifiedAreaItemViewModel());

                return
                    viewModels
                    .AsEnumerable();
            });
        }

        /// <summary>
        /// Gets a token and fetches areas with no cancellation. It then maps them to repository
        /// models, lets Synchronize reconcile them with the stored ones, and maps the result back
        /// to view models.
        /// </summary>
        public async Task<IEnumerable<AreaItemViewModel>> GetRemotelyAsync()
        {

            // token
            var token =
                await _loyaltyCredentialsProvider
                .GetTokenAsync()
                .ConfigureAwait(false);

            // get remote
            var remoteAreas =
                await new Func<Task<IEnumerable<AreaDTO>>>(() => _remoteDataService
                    .GetAreas(_loyaltyCredentialsProvider.Url, token, _customerProvider.ApplicationId, CancellationToken.None))
                .WithTryAsync()
                .ConfigureAwait(false);


            // A null result ends here with an empty sequence. Unlike the other paths, this
            // sequence has no "not specified" entry.
            if (remoteAreas is null)
                return Enumerable.Empty<AreaItemViewModel>();

            return
                await Task.Run(() =>
                {
                    // to local models
                    var remoteModels =
                        Mapper
                        .Map<IEnumerable<DAL.Model.AreaModel>>(remoteAreas);

                    // sync
                    var syncedAreas =
                        _areaRepository
                        .Synchronize(remoteModels);

                    // to viewModels
                    var viewModels =
                        Mapper
                        .Map<IEnumerable<AreaItemViewModel>>(syncedAreas)
                        .ToList();

                    // The placeholder is inserted after synchronizing, so it never reaches the
                    // repository.
                    viewModels.Insert(0, new NotSpecifiedAreaItemViewModel());

                    return viewModels;
                });
        }
    }
}
