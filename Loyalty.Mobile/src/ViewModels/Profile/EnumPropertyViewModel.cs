/*
 * Holds the allowed choices and the selected one for an enum property, plus the last accepted
 * selection in a protected field open to subclasses. Selecting a different instance marks the
 * property corrected, refreshes IsValid and raises ValueChanged carrying the new choice. A null
 * selection is invalid, so ApplyAssignedValue reverts it to the committed choice.
 */
using AutoMapper;
using Loyalty.Mobile.ViewModels.Abstract;
using Loyalty.Mobile.ViewModels.Args;
using System.Collections.Generic;

namespace Loyalty.Mobile.ViewModels.Profile
{
	public class EnumPropertyViewModel : PropertyViewModel, IEnumChoosable
	{
		protected PropertyValueViewModel _assignedValue;
		private IEnumerable<PropertyValueViewModel> _values;
		private PropertyValueViewModel _enumValue;

		public virtual IEnumerable<PropertyValueViewModel> Values
		{
			get => _values;
			set => SetProperty(ref _values, value);
		}

		public virtual PropertyValueViewModel EnumValue
		{
			get => _enumValue;
			set
			{
				// Compared by reference: an equal but distinct instance still counts as a change.
				if (ReferenceEquals(_enumValue, value))
					return;
				SetProperty(ref _enumValue, value);
				IsCorrectedByUser = true;
				OnPropertyChanged(nameof(IsValid));
				ValueChanged?.Invoke(this, new CommonArgs<PropertyValueViewModel>
				{
					Value = value
				});
			}
		}

		protected override bool CheckValidation()
		{
			return _enumValue != null;
		}

		protected override void InitAssignedValue()
		{
			_assignedValue = _enumValue;
		}

		public void SetValue(PropertyValueViewModel viewModel)
		{
			EnumValue = viewModel;
		}

		public override void ApplyAssignedValue()
		{
			if (CheckValidation())
				_assignedValue = _enumValue;
			else
				_enumValue = _assignedValue;
			base.ApplyAssignedValue();
		}

		public override void RollBackToAssignedValue()
		{
			base.RollBackToAssignedValue();

			// Writing the field bypasses the setter, so no correction flag or ValueChanged
			// follows; the notification below refreshes bindings.
			_enumValue = _assignedValue;

			OnPropertyChanged(nameof(EnumValue));
		}
	}
}
