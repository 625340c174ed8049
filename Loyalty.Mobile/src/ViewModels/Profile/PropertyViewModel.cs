/*
 * Base for one editable profile row. Subclasses supply the stored value through InitAssignedValue
 * and the validation through CheckValidation. IsCorrectedByUser marks unsaved edits, and
 * ValueChanged notifies listeners such as ProfileViewModel.
 */
using Loyalty.Mobile.Enums;
using Loyalty.Mobile.ViewModels.Abstract;
using System;
using Xamarin.Forms;

namespace Loyalty.Mobile.ViewModels.Profile
{
    public abstract class PropertyViewModel : BindableBaseViewModel, IPermanent
    {
        private PropertyViewModel _dependency;
        private string _description;
        private bool _readOnly;

        /// <summary>
        /// A public delegate field rather than an event, so any holder can replace or invoke it as
        /// well as add handlers.
        /// </summary>
        public EventHandler ValueChanged;

        public Func<bool> CheckValidationFunc { get; set; }

        protected abstract void InitAssignedValue();

        protected abstract bool CheckValidation();

        public virtual string Id { get; set; }
        public virtual string Name { get; set; }
        public virtual string Description
        {
            get => _description;
            set => SetProperty(ref _description, value);
        }
        public virtual PropertyTypes Type { get; set; }
        public virtual bool IsRequired { get; set; }
        public virtual bool ReadOnly
        {
            get => _readOnly;
            set => SetProperty(ref _readOnly, value);
        }
        public virtual string Pattern { get; set; }


        public virtual bool IsCorrectedByUser { get; set; }
        /// <summary>
        /// Recomputed on every read by calling CheckValidation; no result is cached.
        /// </summary>
        public virtual bool IsValid 
        {
            get => CheckValidation();
        }

        public bool IsPermanent { get; private set; }

        public PropertyViewModel() { }
        /// <summary>
        /// The dependency must be non-null; its value changes are forwarded to
        /// DependencyValueChanged.
        /// </summary>
        public PropertyViewModel(PropertyViewModel dependency)
        {
            _dependency = dependency;
            _dependency.ValueChanged += DependencyValueChanged;
        }

        /// <summary>
        /// The base only clears IsCorrectedByUser; ProfileViewModel calls this on each edited row
        /// after a successful save.
        /// </summary>
        public virtual void ApplyAssignedValue()
        {
            IsCorrectedByUser = false;
        }

        public virtual void RollBackToAssignedValue()
        {
            IsCorrectedByUser = false;
        }

        /// <summary>
        /// StringPropertyConstructor calls this after setting StringValue, so the stored value is
        /// taken from the DTO's value.
        /// </summary>
        public void Init()
        {
            InitAssignedValue();
        }

        public virtual void DependencyValueChanged(object sender, EventArgs args) { }

        public virtual void Reset()
        {

        }
    }
}
