/*
 * Carries an uncommitted item and a title, and a TaskCompletionSource through which the handler
 * returns the committed item to the awaiting sender.
 */
using System;
using System.Threading.Tasks;

namespace Loyalty.Mobile.ViewModels.Args
{
    public class WishItemCommitedEventArgs : EventArgs
    {
        public object UncommitedItem { get; set; }
        public TaskCompletionSource<object> CommitedItemSource { get; set; }
        public string Title { get; set; }
    }
}
