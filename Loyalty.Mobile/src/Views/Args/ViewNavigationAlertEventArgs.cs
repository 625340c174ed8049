using System;
using System.Threading.Tasks;

namespace Loyalty.Mobile.Views.Args
{
    /// <summary>
    /// The handler completes ResultTaskCompletion with true when Accept is chosen.
    /// </summary>
    public class ViewNavigationAlertEventArgs : EventArgs
    {
        public string Title { get; set; }
        public string Message { get; set; }
        public string Accept { get; set; }
        public string Cancel { get; set; }
        public TaskCompletionSource<bool> ResultTaskCompletion { get; } = new TaskCompletionSource<bool>();
    }
}
