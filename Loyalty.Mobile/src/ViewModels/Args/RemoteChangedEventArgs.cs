/*
 * Event data that carries the remote data service instance after it changes.
 */
using Loyalty.Mobile.Services.Abstract;
using System;

namespace Loyalty.Mobile.ViewModels.Args
{
    public class RemoteChangedEventArgs:EventArgs
    {
        public IRemoteDataService Remote { get; set; }
    }
}
