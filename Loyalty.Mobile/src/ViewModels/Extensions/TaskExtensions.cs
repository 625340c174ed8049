using System.Threading.Tasks;

namespace Loyalty.Mobile.ViewModels.Extensions
{
    public static class TaskExtensions
    {
        /// <summary>
        /// Runs the task without awaiting it; its exception is observed so it is not reported as
        /// unobserved.
        /// </summary>
        public static void SuppressWarning(this Task task)
        {
            task.ContinueWith(x => _ = x.Exception, TaskContinuationOptions.OnlyOnFaulted);
        }
    }
}
