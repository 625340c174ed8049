/*
 * Holds an editable nullable integer, an IsEmptyValue flag and the last accepted value. Every
 * assignment to IntValue updates IsEmptyValue, even when the number is unchanged. A real change
 * also marks it corrected, refreshes IsValid and raises ValueChanged.
 */
using System;

namespace Loyalty.Mobile.ViewModels.Profile
{
	public class IntegerPropertyViewModel : PropertyViewModel
	{
		private int? _assignedValue;
		private int? _intValue;
		private bool _isEmptyValue;

		public int? IntValue
		{
			get => _intValue;
			set
			{
				IsEmptyValue = !value.HasValue || value == null;
				if (_intValue == value) return;
				_intValue = value;
				IsCorrectedByUser = true;
				OnPropertyChanged(nameof(IsValid));
				ValueChanged?.Invoke(this, EventArgs.Empty);
			}
		}

		public bool IsEmptyValue
		{
			get => _isEmptyValue;
			set => SetProperty(ref _isEmptyValue, value);
		}

		protected override bool CheckValidation()
		{
			// A supplied CheckValidationFunc replaces the default rule that the value must not be
			// empty.
			return CheckValidationFunc != null ? CheckValidationFunc.Invoke() : !IsEmptyValue;
		}

		public override void ApplyAssignedValue()
		{
			if (CheckValidation())
				_assignedValue = _intValue;
			else
				_intValue = _assignedValue;
			base.ApplyAssignedValue();
		}

		protected override void InitAssignedValue()
		{
			_assignedValue = _intValue;
		}

		public override void RollBackToAssignedValue()
		{
			base.RollBackToAssignedValue();

			// Restoring the field skips the setter, so IsEmptyValue keeps its prior state.
			_intValue = _assignedValue;

			OnPropertyChanged(nameof(IntValue));
		}

		public override void Reset()
		{
			// Goes through the setter, so IsEmptyValue becomes true and change handling runs.
			IntValue = null;
		}
	}
}
