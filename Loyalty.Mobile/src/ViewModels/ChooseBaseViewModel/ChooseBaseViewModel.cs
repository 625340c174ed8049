/*
 * Base for view models that present one choosable item and let the user accept or dismiss it.
 * Initialize stores the item, copies its Name into Title and sets IsVisible. Both commands hide
 * the view again, and subclasses override SelectCommandHandler to act on _choosable.
 */
using Loyalty.Mobile.ViewModels.Abstract;
using System.Windows.Input;
using Xamarin.Forms;

namespace Loyalty.Mobile.ViewModels.ChooseBaseViewModel
{
    public abstract class ChooseBaseViewModel<T, N> : BindableBaseViewModel
        where T : IChoosable<N>
    {
        protected T _choosable;
        private string _title;
        private bool _isVisible;

        public string ApplyButtonCaption { get; } = Resources.AppResources.Choose;

        public ICommand SelectCommand { get; private set; }
        public ICommand CancelCommand { get; private set; }

        public string Title
        {
            get { return _title; }
            set { this.SetProperty(ref _title, value); }
        }

        public virtual bool IsVisible
        {
            get { return _isVisible; }
            set { this.SetProperty(ref _isVisible, value); }
        }

        public ChooseBaseViewModel()
        {
            SelectCommand = new Command(SelectCommandHandler);
            CancelCommand = new Command(CancelCommandHandler);
        }

        private void CancelCommandHandler(object parameter)
        {
            IsVisible = false;
        }

        protected virtual void SelectCommandHandler(object parameter)
        {
            IsVisible = false;
        }

        /// <summary>
        /// Must be called before SelectCommand is used, since _choosable keeps its default value
        /// until then.
        /// </summary>
        public virtual void Initialize(T choosable)
        {
            _choosable = choosable;
            Title = choosable.Name;
            IsVisible = true;
        }
    }
}
