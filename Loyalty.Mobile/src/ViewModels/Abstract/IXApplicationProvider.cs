/*
 * Exposes application sleep and resume events and a method to raise each one.
 */
namespace Loyalty.Mobile.ViewModels.Abstract
{
    public interface IXApplicationProvider
    {
        event ApplicationSleepEventHandler SleepEvent;
        event ApplicationResumeEventHandler ResumeEvent;

        void RaiseSleepEvent();
        void RaiseResumeEvent();
    }
}
