/*
 * Settings screen contract with a title and a command for going back.
 */
using System.Windows.Input;

namespace Loyalty.Mobile.ViewModels.TabbedViewModels
{
    public interface ISettingsViewModel
    {
        ICommand GoBackCommand { get; }

        string Title { get; }
    }
}
