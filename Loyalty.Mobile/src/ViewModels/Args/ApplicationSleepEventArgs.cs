/*
 * Event data that carries the date and time the application went to sleep.
 */
using System;

namespace Loyalty.Mobile.ViewModels.Args
{
    public class ApplicationSleepEventArgs : EventArgs
    {
        public DateTime SleepDateTime { get; set; }
    }
}
