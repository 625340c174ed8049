/*
 * Base for view models that expose one bindable Command whose enabled state follows CanExecute.
 * The setter calls ChangeCanExecute so bound controls refresh. The command runs
 * CommandHandlerAsync, which does nothing unless it is overridden. The connectivity and device
 * services are taken from global locators when each instance is created.
 */
using Loyalty.Mobile.Services.Abstract;
using Plugin.Connectivity;
using Plugin.Connectivity.Abstractions;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace Loyalty.Mobile.ViewModels.Abstract
{
    public abstract class ExecutableViewModel : BindableBaseViewModel
    {
        protected IConnectivity _connectivity = CrossConnectivity.Current;
        protected IDeviceService _deviceService = DependencyService.Get<IDeviceService>();

        public string CommandText { get; set; }
        public virtual ICommand Command { get; set; }

        private bool _canExecute;
        public bool CanExecute
        {
            get => _canExecute;
            set
            {
                SetProperty(ref _canExecute, value);
                (Command as Command)?.ChangeCanExecute();
            }
        }

        public ExecutableViewModel()
        {
            // Set before Command exists, so the null-conditional skips ChangeCanExecute on this
            // first assignment.
            CanExecute = true;
            Command = new Command(
                async (parameter) => await CommandHandlerAsync(parameter).ConfigureAwait(false),
                (canExecuteParameter) => CanExecute);
        }

        protected virtual Task CommandHandlerAsync(object parameter) => Task.CompletedTask;
    }
}
