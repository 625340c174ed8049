/*
 * Keeps the local notification store in step with the loyalty server and exposes it to view
 * models. Remote calls use a token from the credentials provider, the server URL and the
 * customer's application id, and several run inside the URL-update service's check together with
 * the connectivity state. Changes the server accepts are then written to the repository. The
 * NotificationsReadStatusUpdated and RemotelyUpdated events tell listeners after a read-status
 * change or a full sync. Paging and count queries read only the local repository.
 */
using AutoMapper;
using Loyalty.Mobile.DAL.Model;
using Loyalty.Mobile.DAL.Repositories.Abstract;
using Loyalty.Mobile.Extensions;
using Loyalty.Mobile.Providers;
using Loyalty.Mobile.Services.Abstract;
using Loyalty.Mobile.Services.DTOs;
using Loyalty.Mobile.ViewModels;
using Loyalty.Mobile.ViewModels.Abstract;
using Loyalty.Mobile.ViewModels.Args;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Loyalty.Mobile.Services
{
    public class NotificationUpdateService : UpdateService, INotificationUpdateService
    {
        public virtual event NotificationReadStatusUpdatedEventHandler NotificationsReadStatusUpdated;
        public virtual event EventHandler RemotelyUpdated;

        /// <summary>
        /// Guard for UpdateRemotelyAsync: 0 means idle and 1 means a sync is in progress. It is
        /// swapped atomically with Interlocked so that overlapping calls do not both sync.
        /// </summary>
        protected int _concurrentBlocker;

        private INotificationRepository _notificationRepository;
        private IUrlUpdateService _urlUpdateService;

        public NotificationUpdateService(
            IRemoteDataService remoteDataService,
            ICustomerProvider customerProvider,
            ILoyaltyCredentialsProvider loyaltyCredentialsProvider,
            INotificationRepository storeRepository,
            IUrlUpdateService urlUpdateService,
            RemoteProvider remoteProvider) : base(remoteDataService, customerProvider, loyaltyCredentialsProvider, remoteProvider)
        {
            _notificationRepository = storeRepository;
            _loyaltyCredentialsProvider = loyaltyCredentialsProvider;
            _urlUpdateService = urlUpdateService;
        }

        public async Task UpdateRemotelyAsync()
        {
            // Offline calls return without touching the flag. Otherwise Exchange sets the flag to
            // 1 and returns its previous value. A second call that arrives while the first is
            // still running sees 1 and leaves at once instead of queueing. This early return sits
            // before the try, so it never clears a flag that another call owns.
            if (!_connectivity.IsConnected || Interlocked.Exchange(ref _concurrentBlocker, 1) != 0)
            {
                return;
            }

            try
            {
                await _urlUpdateService.WithUrlCheck(async () =>
                {
                    var token = await _loyaltyCredentialsProvider.GetTokenAsync();

                    var dtos = await _remoteDataService.GetNotifications(
                        _loyaltyCredentialsProvider.Url,
                        token,
                        _customerProvider.ApplicationId);

                    // Mapping and Synchronize run on the thread pool, so the repository work stays
                    // off the caller's context.
                    await Task.Run(() =>
                    {
                        var models = Mapper.Map<System.Collections.Generic.IEnumerable<NotificationModel>>(dtos);
                        _notificationRepository.Synchronize(models);
                    });
                }, _connectivity);

                // The flag is cleared in the finally block, so a throwing token, fetch or sync does
                // not leave later calls returning early.
                RemotelyUpdated?.Invoke(this, EventArgs.Empty);
            }
            finally
            {
                Interlocked.Exchange(ref _concurrentBlocker, 0);
            }
        }

        public virtual Task SetNotificationReadStatusAsync(long id, bool isRead, bool shouldFireEvent)
        {
            return _urlUpdateService.WithUrlCheck(async () =>
            {
                // ConfigureAwait(shouldFireEvent): when the event will fire, the continuations
                // resume on the captured context (such as the UI thread), so handlers run there.
                // Silent updates skip that context.
                var token = await _loyaltyCredentialsProvider.GetTokenAsync().ConfigureAwait(shouldFireEvent);

                await _remoteDataService.SetNotificationsReadStatus(
                    id,
                    _loyaltyCredentialsProvider.Url,
                    token,
                    _customerProvider.ApplicationId).ConfigureAwait(shouldFireEvent);

                // The local flag changes only after the server call succeeds. If that call throws,
                // the repository and the listeners are left as they were.
                _notificationRepository.SetNotificationReadStatus(id, isRead);

                if (!shouldFireEvent)
                {
                    return;
                }

                NotificationsReadStatusUpdated?.Invoke(this, new NotificationReadStatusUpdatedEventArgs { Id = id });
            }, _connectivity);
        }

        /// <summary>
        /// Unlike the read-status and fetch methods, this runs without the URL check or the
        /// connectivity state. The server delete comes first, so local rows are removed only once
        /// it has succeeded.
        /// </summary>
        public virtual async Task DeleteWithIdAsync(System.Collections.Generic.IEnumerable<long> ids)
        {
            var token = await _loyaltyCredentialsProvider.GetTokenAsync().ConfigureAwait(false);

            await _remoteDataService.DeleteNotification(
                ids,
                _loyaltyCredentialsProvider.Url,
                token,
                _customerProvider.ApplicationId).ConfigureAwait(false);

            _notificationRepository.DeleteWithId(ids);
        }

        public virtual async Task<NotificationContentDTO> UpdateContentAsync(long id)
        {
            var token = await _loyaltyCredentialsProvider.GetTokenAsync().ConfigureAwait(false);

            var dto = await _remoteDataService.GetNotificationContent(
                _loyaltyCredentialsProvider.Url,
                token,
                _customerProvider.ApplicationId,
                id).ConfigureAwait(false);

            // The wrapped message text from the server replaces the cached message for this id.
            // The full DTO is still returned to the caller.
            _notificationRepository.UpdateMessage(id, dto.Wrapped);

            return dto;
        }

        /// <summary>
        /// Fetches a single notification straight from the server and returns it without writing it
        /// to the repository.
        /// </summary>
        public Task<NotificationDTO> GetNotificationAsync(long id)
        {
            return _urlUpdateService.WithUrlCheck(async () =>
                {
                    var token = await _loyaltyCredentialsProvider.GetTokenAsync().ConfigureAwait(false);
                    return await _remoteDataService.GetNotification(
                        _loyaltyCredentialsProvider.Url,
                        token,
                        _customerProvider.ApplicationId, id).ConfigureAwait(false);
                }, _connectivity);
        }

        /// <summary>
        /// Reads one page of local notifications (skip rows, then take) and maps them to view
        /// models. GetGroupDescAsync below does the same through the repository's descending query.
        /// </summary>
        public async Task<System.Collections.Generic.IEnumerable<NotificationViewModel>> GetGroupAsync(int skip, int take)
        {
            var models = await _notificationRepository.GetGroupAsync(skip, take);
            return Mapper.Map<System.Collections.Generic.IEnumerable<NotificationViewModel>>(models);
        }

        public async Task<System.Collections.Generic.IEnumerable<NotificationViewModel>> GetGroupDescAsync(int skip, int take)
        {
            var models = await _notificationRepository.GetGroupDescAsync(skip, take);
            return Mapper.Map<System.Collections.Generic.IEnumerable<NotificationViewModel>>(models);
        }

        public Task<int> GetAllNotificationCountAsync()
        {
            return _notificationRepository.GetAllNotificationCountAsync();
        }

        public Task<int> GetNotReadCountAsync()
        {
            return _notificationRepository.GetNotReadCountAsync();
        }
    }
}
