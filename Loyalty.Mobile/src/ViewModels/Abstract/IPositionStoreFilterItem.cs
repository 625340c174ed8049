/*
 * Store filter item that sets a domestic selection asynchronously, toggles or reverts visibility,
 * undoes selection and exposes a select command.
 */
using System.Threading.Tasks;
using System.Windows.Input;

namespace Loyalty.Mobile.ViewModels.Abstract
{
    public interface IPositionStoreFilterItem : IStoreFilterItem
    {
        Task<bool> SetDomesticSelectedItemAsync();
        void SetVisible(bool isVisible);

        void RevertIsVisible();
        void UndoSelectedItem();

        ICommand SelectCommand { get; }
    }
}
