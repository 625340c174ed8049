/*
 * Supplies the one-time code for a loyalty card, preferring a fresh code from the server and
 * falling back to the last cached code. GetActualCodeAsync picks the path from the base class's
 * IsAvailable flag. GetCodeRemotelyAsync does the fetch, stores the result in the repository and
 * maps it to a view model, cancelling any earlier fetch still in flight.
 */
using AutoMapper;
using Loyalty.Mobile.DAL.Model;
using Loyalty.Mobile.DAL.Repositories.Abstract;
using Loyalty.Mobile.Exceptions;
using Loyalty.Mobile.Extensions;
using Loyalty.Mobile.Providers;
using Loyalty.Mobile.Resources;
using Loyalty.Mobile.Services.Abstract;
using Loyalty.Mobile.ViewModels;
using Loyalty.Mobile.ViewModels.Abstract;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Loyalty.Mobile.Services
{
    public class OneTimeCodeUpdateService : UpdateService
    {
        private IOneTimeCodeRepository _oneTimeCodeRepository;
        /// <summary>
        /// Owns the cancellation for the latest remote fetch. Each new fetch replaces it, so only
        /// the newest request keeps a live token.
        /// </summary>
        private CancellationTokenSource _oneTimeCodeCancellationTokenSource;
        private IUrlUpdateService _urlUpdateService;

        public OneTimeCodeUpdateService(
            IRemoteDataService remoteDataService,
            ICustomerProvider customerProvider,
            ILoyaltyCredentialsProvider loyaltyCredentialsProvider,
            IOneTimeCodeRepository oneTimeCodeRepository,
            IUrlUpdateService urlUpdateService,
            RemoteProvider remoteProvider) : base(remoteDataService, customerProvider, loyaltyCredentialsProvider, remoteProvider)
        {
            _remoteDataService = remoteDataService;
            _oneTimeCodeRepository = oneTimeCodeRepository;
            _urlUpdateService = urlUpdateService;
        }

        public virtual async Task<OneTimeCodeInfoViewModel> GetActualCodeAsync(string cardNumver)
        {
            if (IsAvailable)
            {
                try
                {
                    return await GetCodeRemotelyAsync(cardNumver);
                }
                catch
                {
                    // Any failure of the remote path, whatever its cause, surfaces as a
                    // LoyaltyException with the no-active-card message.
                    throw new LoyaltyException(AppResources.NoActiveCardFound);
                }
            }

            if (!_customerProvider.ShouldCacheOneTimeCode)
            {
                throw new Exception(AppResources.OneTimeCodeIsDisabled);
            }

            // Only the first stored code is used. If caching is allowed but nothing is stored, the
            // same disabled message is thrown.
            var code = _oneTimeCodeRepository.FindAll().FirstOrDefault();

            if (code == null)
            {
                throw new Exception(AppResources.OneTimeCodeIsDisabled);
            }

            return Mapper.Map<OneTimeCodeInfoViewModel>(code);
        }

        public virtual Task<OneTimeCodeInfoViewModel> GetCodeRemotelyAsync(string cardNumber)
        {
            return _urlUpdateService.WithUrlCheck(async () =>
            {
                // The code cancels first and then tests IsCancellationRequested, so an existing
                // source is always replaced. After Cancel the check is true, so every call ends
                // with a new source and the previous request's token is signalled.
                _oneTimeCodeCancellationTokenSource?.Cancel();

                if (_oneTimeCodeCancellationTokenSource == null ||
                    _oneTimeCodeCancellationTokenSource.IsCancellationRequested)
                {
                    _oneTimeCodeCancellationTokenSource = new CancellationTokenSource();
                }

                var token = await _loyaltyCredentialsProvider.GetTokenAsync().ConfigureAwait(false);

                var oneTimeCodeDTO = await _remoteDataService.GetOneTimeCode(
                    _loyaltyCredentialsProvider.Url,
                    token,
                    _customerProvider.ApplicationId,
                    cardNumber,
                    _oneTimeCodeCancellationTokenSource.Token).ConfigureAwait(false);

                var model = Mapper.Map<OneTimeCodeModel>(oneTimeCodeDTO);

                _oneTimeCodeRepository.UpdateCode(model);

                return Mapper.Map<OneTimeCodeInfoViewModel>(model);
            }, _connectivity);
        }
    }
}
