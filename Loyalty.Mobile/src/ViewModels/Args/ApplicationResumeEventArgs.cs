/*
 * Event data that carries the date and time the application resumed.
 */
using System;

namespace Loyalty.Mobile.ViewModels.Args
{
    public class ApplicationResumeEventArgs : EventArgs
    {
        public DateTime ResumeDateTime { get; set; }
    }
}
