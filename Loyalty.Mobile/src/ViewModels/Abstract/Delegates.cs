/*
 * Typed handlers for application sleep and resume, each with its own event-args type.
 */
using Loyalty.Mobile.ViewModels.Args;

namespace Loyalty.Mobile.ViewModels.Abstract
{
    public delegate void ApplicationSleepEventHandler(object sender, ApplicationSleepEventArgs e);

    public delegate void ApplicationResumeEventHandler(object sender, ApplicationResumeEventArgs e);
}
