using System.Windows.Input;

namespace Loyalty.Mobile.ViewModels.Abstractions
{
    /// <summary>
    /// A page that can call the support line.
    /// </summary>
    public interface ISupportContactPageViewModel
    {
        ICommand CallSupportCommand { get; }
    }
}
