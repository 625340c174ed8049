using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Loyalty.Mobile.Views.Args
{
    /// <summary>
    /// A navigation request: the view model, or only its type, or a ready view. The handler fills in
    /// ViewModel and PrepareViewTask.
    /// </summary>
    public class ViewNavigationEventArgs : EventArgs
    {
        public object ViewModel { get; set; }
        public Type ViewModelType { get; set; }
        public View View { get; set; }
        public Func<object, Task> PrepareAction { get; set; }
        public Task PrepareViewTask { get; set; } = Task.CompletedTask;
    }
}
