/*
 * Generic base for a tab that lazily resolves its view model of type T from an Autofac lifetime
 * scope. OnSelectedAsync resolves T only when no view model is held, then signals
 * InitializationTaskCompletion. OnDeselected drops the reference, so the next selection resolves
 * again. Subclasses set Title, Icon and the visibility flags, and override ApplySettings to map
 * settings onto them.
 */
using Autofac;
using Loyalty.Mobile.Providers;
using Loyalty.Mobile.ViewModels.Abstract;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Loyalty.Mobile.ViewModels.TabbedViewModels
{
    public abstract class TabbedViewModel<T> : BindableBaseViewModel, ITabbedItem where T : BindableBaseViewModel
    {
        public event EventHandler OnVisibilityChanged;

        /// <summary>
        /// Completed with true on the first resolve. TrySetResult stops later resolves after a
        /// deselect from throwing, and the task stays completed.
        /// </summary>
        public TaskCompletionSource<bool> InitializationTaskCompletion { get; private set; }

        public ImageSource Icon { get; protected set; }

        public virtual bool IsVisible
        {
            get
            {
                return _isVisible;
            }
            // Assigned without SetProperty, so OnVisibilityChanged fires on every assignment, even
            // when the value is unchanged.
            set
            {
                _isVisible = value;
                OnVisibilityChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public virtual bool IsAvailable
        {
            get
            {
                return _isAvailable;
            }
            set
            {
                SetProperty(ref _isAvailable, value);
            }
        }

        public T AssociatedViewModel
        {
            get
            {
                return _associatedViewModel;
            }
            private set
            {
                SetProperty(ref _associatedViewModel, value);
            }
        }

        public ICustomerProvider CustomerProvider { get; }

        public string Title { get; protected set; }

        public string WrapTitle { get; protected set; }

        public char WrapSign { get; protected set; }

        public bool IsPermanent { get; }

        public TabbedViewModel(ILifetimeScope lifetimeScope, ICustomerProvider customerProvider)
        {
            _lifetimeScope = lifetimeScope;
            CustomerProvider = customerProvider;
            InitializationTaskCompletion = new TaskCompletionSource<bool>();
            // Default marker; subclasses can replace it through the protected setter.
            WrapSign = '*';
        }

        /// <summary>
        /// No-op by default, so tabs that do not override it keep the flags set in their
        /// constructors.
        /// </summary>
        public virtual void ApplySettings(SettingsModel settings)
        {
        }

        public virtual Task OnSelectedAsync()
        {
            // A view model that is already held is kept, so a subclass that skips
            // base.OnDeselected reuses it.
            if (AssociatedViewModel is not null)
            {
                return Task.CompletedTask;
            }

            AssociatedViewModel = _lifetimeScope.Resolve<T>();
            InitializationTaskCompletion.TrySetResult(true);
            return Task.CompletedTask;
        }

        public virtual void OnDeselected()
        {
            AssociatedViewModel = null;
        }

        public bool HasAssociatedType(Type viewModelType)
        {
            // Exact type match only. For MoreTabbedViewModel, where T is BindableBaseViewModel,
            // passing typeof(CardsViewModel) returns false.
            return viewModelType == typeof(T);
        }

        private readonly ILifetimeScope _lifetimeScope;
        private bool _isVisible;
        private bool _isAvailable;
        private T _associatedViewModel;
    }
}
