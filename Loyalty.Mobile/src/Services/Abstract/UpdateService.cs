/*
 * Base for services that call a remote data service: it holds the remote service, customer and
 * credentials providers, lets derived classes wait until a mapper is assigned, and reports whether
 * a call can be made now. If the RemoteProvider passed in has not completed, the constructor
 * subscribes to it, so each change replaces the remote service used by later calls until the
 * provider signals that observing has stopped.
 */
using AutoMapper;
using Loyalty.Mobile.Providers;
using Loyalty.Mobile.Services.Abstract;
using Loyalty.Mobile.ViewModels.Abstract;
using Plugin.Connectivity;
using Plugin.Connectivity.Abstractions;
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms.Internals;

namespace Loyalty.Mobile.Services.Abstract
{
    public abstract class UpdateService
    {
        private IMapper _mapper;
        protected Plugin.Connectivity.Abstractions.IConnectivity _connectivity = CrossConnectivity.Current;

        protected IRemoteDataService _remoteDataService;
        protected ICustomerProvider _customerProvider;
        protected ILoyaltyCredentialsProvider _loyaltyCredentialsProvider;

        /// <summary>
        /// Completed by the first Mapper assignment, so derived code can await its Task and hold
        /// back work until a mapper exists.
        /// </summary>
        protected TaskCompletionSource<bool> _mapperInitializationTaskSource = new TaskCompletionSource<bool>();


        public virtual IMapper Mapper
        {
            get
            {
                return _mapper;
            }
            set
            {
                _mapper = value;
                // TrySetResult rather than SetResult, so assigning Mapper a second time leaves the
                // task completed instead of throwing.
                _mapperInitializationTaskSource.TrySetResult(true);
            }
        }
        protected bool IsAvailable
        {
            get
            {
                // False when the credentials Url is null or empty, or when the device reports no
                // connection.
                return !String.IsNullOrEmpty(_loyaltyCredentialsProvider.Url) && _connectivity.IsConnected;
            }
        }

        public UpdateService(IRemoteDataService remoteDataService, ICustomerProvider customerProvider, ILoyaltyCredentialsProvider loyaltyCredentialsProvider, RemoteProvider remoteProvider)
        {
            _remoteDataService = remoteDataService;
            _customerProvider = customerProvider;
            _loyaltyCredentialsProvider = loyaltyCredentialsProvider;
            if (!remoteProvider.IsCompleted)
            {
                remoteProvider.OnRemoteChanged += RemoteProvider_OnRemoteChanged;
                remoteProvider.OnStopRemoteObserving += RemoteProvider_OnStopRemoteObserving;
            }
        }

        private void RemoteProvider_OnRemoteChanged(object sender, ViewModels.Args.RemoteChangedEventArgs e)
        {
            _remoteDataService = e.Remote;
        }

        private void RemoteProvider_OnStopRemoteObserving(object sender, EventArgs e)
        {
            var remoteProvider = sender as RemoteProvider;
            if (remoteProvider == null)
            {
                return;
            }
            // Both handlers come off only when the sender is a RemoteProvider; any other sender
            // leaves them attached.
            remoteProvider.OnRemoteChanged -= RemoteProvider_OnRemoteChanged;
            remoteProvider.OnStopRemoteObserving -= RemoteProvider_OnStopRemoteObserving;
        }
    }
}
