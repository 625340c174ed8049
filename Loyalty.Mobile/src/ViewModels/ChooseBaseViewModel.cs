/*
 * Base for chooser views bound to an IChoosable item. Initialize stores the item, copies its Name
 * into Title and shows the view, and either command hides it again. Subclasses override
 * SelectCommandHandler to act on the choice, and may override IsVisible.
 */
using System.Windows.Input;
using Loyalty.Mobile.Resources;
using Loyalty.Mobile.ViewModels.Abstract;
using Xamarin.Forms;

namespace Loyalty.Mobile.ViewModels
{
    public abstract class ChooseBaseViewModel<T, N> : BindableBaseViewModel where T : IChoosable<N>
    {
        protected T _choosable;
        private string _title;
        private bool _isVisible;

        public ICommand SelectCommand { get; private set; }
        public ICommand CancelCommand { get; private set; }

        public string Title { get => _title; set => SetProperty(ref _title, value); }
        public virtual bool IsVisible { get => _isVisible; set => SetProperty(ref _isVisible, value); }
        public string ApplyButtonCaption { get; } = AppResources.Choose;

        public ChooseBaseViewModel()
        {
            SelectCommand = new Command(SelectCommandHandler);
            CancelCommand = new Command(CancelCommandHandler);
        }

        private void CancelCommandHandler(object parameter)
        {
            IsVisible = false;
        }

        /// <summary>
        /// Overrides that skip the base call must set IsVisible to false themselves, or the chooser
        /// stays open after a selection.
        /// </summary>
        protected virtual void SelectCommandHandler(object parameter)
        {
            IsVisible = false;
        }

        public virtual void Initialize(T choosable)
        {
            // _choosable stays unset until this runs, so subclasses reading it in
            // SelectCommandHandler depend on Initialize being called first.
            _choosable = choosable;
            Title = choosable.Name;
            IsVisible = true;
        }
    }
}
