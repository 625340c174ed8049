/*
 * Relays changes of the remote data service to subscribers through OnRemoteChanged, and signals
 * the end of observing through OnStopRemoteObserving. After that, IsCompleted stays true, since
 * nothing resets it.
 */
using System;
using Loyalty.Mobile.Services.Abstract;
using Loyalty.Mobile.ViewModels.Args;

namespace Loyalty.Mobile.Services
{
    public class RemoteProvider
    {
        public event EventHandler<RemoteChangedEventArgs> OnRemoteChanged;
        public event EventHandler OnStopRemoteObserving;
        public bool IsCompleted { get; private set; } = false;

        public void RaiseOnRemoteChanged(IRemoteDataService remote)
        {
            this.OnRemoteChanged?.Invoke(this, new RemoteChangedEventArgs { Remote = remote});
        }

        public void RaiseOnStopRemoteObserving()
        {
            // Set before the event is raised, so handlers already see the completed state.
            IsCompleted = true;
            this.OnStopRemoteObserving?.Invoke(this, EventArgs.Empty);
        }
    }
}
