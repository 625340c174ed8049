/*
 * Offers an IEnumChoosable's values as a list and passes the selection back to it, both when
 * SelectedItem is set and when the select command receives a PropertyValueViewModel.
 */
using Loyalty.Mobile.ViewModels.Abstract;
using Loyalty.Mobile.ViewModels.Profile;
using System.Collections;

namespace Loyalty.Mobile.ViewModels
{
    public class ChooseEnumViewModel : ChooseBaseViewModel.ChooseBaseViewModel<IEnumChoosable, PropertyValueViewModel>
    {
        private IEnumerable _items;
        private PropertyValueViewModel _selectedItem;

        public IEnumerable Items
        {
            get => _items;
            set => SetProperty(ref _items, value);
        }

        public PropertyValueViewModel SelectedItem
        {
            get => _selectedItem;
            // Every assignment, including null and the one in Initialize, is forwarded to the
            // choosable.
            set { SetProperty(ref _selectedItem, value); _choosable.SetValue(value); }
        }

        protected override void SelectCommandHandler(object parameter)
        {
            // Any other parameter is ignored and the base handler is skipped.
            if (!(parameter is PropertyValueViewModel result))
            {
                return;
            }
            _choosable.SetValue(result);

            base.SelectCommandHandler(parameter);
        }

        public override void Initialize(IEnumChoosable choosable)
        {
            base.Initialize(choosable);

            Items = choosable.Values;
            SelectedItem = choosable.EnumValue;
        }
    }
}
