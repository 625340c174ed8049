/*
 * Holds the current SettingsModel and an IsUpdated flag, refreshes them through UpdateAsync,
 * raises SettingsReceived with SettingsUpdatedEventArgs, and offers account deletion.
 */
using Loyalty.Mobile.ViewModels;
using Loyalty.Mobile.ViewModels.Args;
using AutoMapper;
using System;
using System.Threading.Tasks;

namespace Loyalty.Mobile.Services.Abstract
{
    public interface ISettingsUpdateService
    {
        event EventHandler<SettingsUpdatedEventArgs> SettingsReceived;

        IMapper Mapper { get; }

        SettingsModel Settings { get; }
        bool IsUpdated { get; }
        Task UpdateAsync();
        Task DeleteAccount();
    }
}
