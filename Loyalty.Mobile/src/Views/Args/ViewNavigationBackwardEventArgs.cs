/*
 * Return request going back BackwardStepCount steps; PrepareViewTask starts as an already
 * completed task.
 */
using System.Threading.Tasks;

namespace Loyalty.Mobile.Views.Args
{
    public class ViewNavigationBackwardEventArgs : ViewNavigationReturnEventArgs
    {
        public int BackwardStepCount { get; set; }
        public Task PrepareViewTask { get; set; } = Task.CompletedTask;
    }
}
