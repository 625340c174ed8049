/*
 * Event data that carries one indicator view model.
 */
using System;

namespace Loyalty.Mobile.ViewModels.Args
{
    public class IndicatorUpdatedEventArgs : EventArgs
    {
        public IndicatorViewModel Indicator { get; set; }
    }
}
