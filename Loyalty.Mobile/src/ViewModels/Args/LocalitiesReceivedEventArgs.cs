/*
 * Event data that carries the received localities as profile property value view models.
 */
using Loyalty.Mobile.ViewModels.Profile;
using System;
using System.Collections.Generic;

namespace Loyalty.Mobile.ViewModels.Args
{
    public class LocalitiesReceivedEventArgs : EventArgs
    {
        public IEnumerable<PropertyValueViewModel> Localities { get; set; }
    }
}
