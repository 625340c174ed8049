/*
 * Supplies feedback reasons as view models, either read from the local repository or fetched from
 * the loyalty server. A server fetch also synchronizes the repository with what came back. Both
 * paths return an empty sequence instead of null when nothing is found, and both map through the
 * shared `Mapper`. The credentials, remote service and customer fields used here come from the
 * `UpdateService` base.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Loyalty.Mobile.DAL.Repositories;
using Loyalty.Mobile.Providers;
using Loyalty.Mobile.Services.Abstract;
using Loyalty.Mobile.ViewModels.Abstract;

namespace Loyalty.Mobile.Services
{
    public class FeedbackResonUpdateService : UpdateService
    {
        #region Fields

        private FeedbackReasonRepository _feedbackReasonRepository;

        #endregion

        #region ctor

        public FeedbackResonUpdateService(
            IRemoteDataService remoteDataService,
            ICustomerProvider customerProvider,
            ILoyaltyCredentialsProvider loyaltyCredentialsProvider,
            FeedbackReasonRepository feedbackReasonRepository,
            RemoteProvider remoteProvider) 
            : base(remoteDataService, customerProvider, loyaltyCredentialsProvider, remoteProvider)
        {
            _feedbackReasonRepository = feedbackReasonRepository;
        }

        #endregion

        #region Methods

        public async Task<IEnumerable<ViewModels.FeedbackReasonViewModel>> GetReasonsLocally()
        {
            // `FindAll` runs on a thread-pool thread, so the repository read does not block the
            // caller's thread.
            var feedbackReasons = await Task.Run(() => _feedbackReasonRepository.FindAll());

            if (feedbackReasons == null || !feedbackReasons.Any())
            {
                return Enumerable.Empty<ViewModels.FeedbackReasonViewModel>();
            }

            return Mapper.Map<IEnumerable<ViewModels.FeedbackReasonViewModel>>(feedbackReasons);
        }

        public async Task<IEnumerable<ViewModels.FeedbackReasonViewModel>> UpdateReasons()
        {
            var token = await _loyaltyCredentialsProvider.GetTokenAsync();
            var dtos = await _remoteDataService.GetFeedbackReasonsAsync(_loyaltyCredentialsProvider.Url, token, _customerProvider.ApplicationId, System.Threading.CancellationToken.None);

            // A null or empty server reply returns early without calling `Synchronize`, so the
            // locally stored reasons are left as they were.
            if (dtos == null || !dtos.Any())
            {
                return Enumerable.Empty<ViewModels.FeedbackReasonViewModel>();
            }

            var feedbackReasons = Mapper.Map<IEnumerable<DAL.Model.FeedbackReasonModel>>(dtos);
            // Unlike `GetReasonsLocally`, this repository call runs on the calling thread.
            _feedbackReasonRepository.Synchronize(feedbackReasons);

            // Returns the mapped server models, not a fresh read of the repository after
            // synchronizing.
            return Mapper.Map<IEnumerable<ViewModels.FeedbackReasonViewModel>>(feedbackReasons);
        }

        #endregion
    }
}
