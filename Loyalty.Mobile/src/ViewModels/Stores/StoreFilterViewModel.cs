/*
 * Base for store filter view models that pass UI requests out through events instead of acting on
 * them. Running PressedCommand raises FocusRequested, and a real change to IsAvailable raises
 * OnAvailable after the property-change notification. The selected locality title starts as the
 * localized not-indicated text. Subclasses set Title through its protected setter.
 */
using Loyalty.Mobile.Enums;
using Loyalty.Mobile.Extensions;
using Loyalty.Mobile.Resources;
using Loyalty.Mobile.Services;
using Loyalty.Mobile.ViewModels.Abstract;
using Loyalty.Mobile.Views;
using System;
using System.Windows.Input;
using Xamarin.Forms;

namespace Loyalty.Mobile.ViewModels.Stores
{
    public abstract class StoreFilterViewModel : BindableBaseViewModel
    {
        public event EventHandler FocusRequested;
        public event EventHandler OnAvailable;

        public string Title { get; protected set; }

        public string SelectedLocalityTitle
        {
            get => _selectedLocalityTitle;
            set
            {
                // Assigning the current title returns before SetProperty runs.
                if (_selectedLocalityTitle == value) return;

                SetProperty(ref _selectedLocalityTitle, value);
            }
        }

        private bool _isAvailable;
        public bool IsAvailable
        {
            get => _isAvailable;
            set
            {
                // The early return means OnAvailable fires only when the value actually changes,
                // never on a repeat of the same value.
                if (_isAvailable == value) return;

                SetProperty(ref _isAvailable, value);

                OnAvailable?.Invoke(this, EventArgs.Empty);
            }
        }

        public ICommand PressedCommand { get; }

        public string _selectedLocalityTitle = AppResources.NotIndicated;

        public StoreFilterViewModel()
        {
            PressedCommand = new Command(PressedCommandHandler);
        }

        /// <summary>
        /// The command parameter is ignored.
        /// </summary>
        private void PressedCommandHandler(object b)
        {
            FocusRequested?.Invoke(this, EventArgs.Empty);
        }
    }
}
