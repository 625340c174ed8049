/*
 * One row of an indicator description, holding icon, label, value, unit and visibility. Value,
 * unit and visibility raise change notifications through SetProperty and are recomputed by the
 * update action supplied at construction.
 */
using Loyalty.Mobile.ViewModels.Abstract;
using System;
using Xamarin.Forms;

namespace Loyalty.Mobile.ViewModels.IndicatorViewModels
{
    public class IndicatorDescriptionItemViewModel : BindableBaseViewModel
    {
        private Action<IndicatorDescriptionItemViewModel> _updateAction;
        private string _value;
        private string _unit;
        private bool _isVisible;

        public IndicatorDescriptionItemViewModel(Action<IndicatorDescriptionItemViewModel> updateAction)
        {
            _updateAction = updateAction;
        }

        /// <summary>
        /// Icon and Description have no change notification, so changing them later does not
        /// refresh bindings.
        /// </summary>
        public ImageSource Icon
        {
            get;set;
        }

        public string Description
        {
            get;set;
        }

        public string Value
        {
            get => _value;
            set => SetProperty(ref _value, value);
        }

        public string Unit
        {
            get => _unit;
            set => SetProperty(ref _unit, value);
        }

        public bool IsVisible
        {
            get => _isVisible;
            set => SetProperty(ref _isVisible, value);
        }

        /// <summary>
        /// Applies the constructor's action to this instance; with a null action this does nothing.
        /// </summary>
        public void Update()
        {
            _updateAction?.Invoke(this);
        }
    }
}
