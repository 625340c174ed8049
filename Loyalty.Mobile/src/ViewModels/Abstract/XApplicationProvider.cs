/*
 * Raises application sleep and resume events to subscribers, stamping each with the device's local
 * time at the moment it is raised. With no subscribers, a raise does nothing.
 */
using Loyalty.Mobile.ViewModels.Args;
using System;

namespace Loyalty.Mobile.ViewModels.Abstract
{
    public class XApplicationProvider : IXApplicationProvider
    {
        public virtual event ApplicationSleepEventHandler SleepEvent;
        public virtual event ApplicationResumeEventHandler ResumeEvent;

        #region API methods

        public virtual void RaiseSleepEvent()
        {
            SleepEvent?.Invoke(this, new ApplicationSleepEventArgs()
            {
                SleepDateTime = DateTime.Now
            });
        }

        public virtual void RaiseResumeEvent()
        {
            ResumeEvent?.Invoke(this, new ApplicationResumeEventArgs()
            {
                ResumeDateTime = DateTime.Now
            });
        }

        #endregion API methods
    }
}
