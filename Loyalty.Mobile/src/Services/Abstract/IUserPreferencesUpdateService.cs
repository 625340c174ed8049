/*
 * Exposes the current UserPreferencesViewModel, which callers can replace with Set or refresh
 * through UpdateRemotelyAsync, and raises Updated. Alongside it sits a delegate for notification
 * read-status changes.
 */
using Loyalty.Mobile.ViewModels;
using Loyalty.Mobile.ViewModels.Args;
using System;
using System.Threading.Tasks;

namespace Loyalty.Mobile.Services.Abstract
{
    public delegate void NotificationReadStatusUpdatedEventHandler(object sender, NotificationReadStatusUpdatedEventArgs e);

    public interface IUserPreferencesUpdateService
    {
        event EventHandler<UserPreferencesUpdatedEventArgs> Updated;

        UserPreferencesViewModel UserPreferences { get; }

        Task UpdateRemotelyAsync();

        void Set(UserPreferencesViewModel userPreferencesViewModel);
    }
}
