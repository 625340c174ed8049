/*
 * Holds an editable nullable date with fixed MinDate and MaxDate bounds, plus the last accepted
 * date. A changed date marks the property user-corrected, refreshes IsValid and raises
 * ValueChanged. ApplyAssignedValue commits a non-null date but reverts a null one to the committed
 * date.
 */
using Loyalty.Mobile.ViewModels.Abstract;
using System;

namespace Loyalty.Mobile.ViewModels.Profile
{
	public class DatePropertyViewModel : PropertyViewModel, IDateChoosable
	{
		private DateTime? _assignedValue;

		private DateTime? _dateValue;

		public DateTime MinDate { get; }

		public DateTime MaxDate { get; }

		public DateTime? DateValue
		{
			get => _dateValue;
			set
			{
				if (_dateValue == value) return;
				SetProperty(ref _dateValue, value);
				IsCorrectedByUser = true;
				OnPropertyChanged(nameof(IsValid));
				ValueChanged?.Invoke(this, EventArgs.Empty);
			}
		}

		public DatePropertyViewModel(DateTime minDate, DateTime maxDate)
		{
			MinDate = minDate;
			MaxDate = maxDate;
		}

		public void SetValue(DateTime value)
		{
			DateValue = value;
		}

		public override void ApplyAssignedValue()
		{
			if (CheckValidation())
				_assignedValue = _dateValue;
			else
				_dateValue = _assignedValue;
			base.ApplyAssignedValue();
		}

		public override void RollBackToAssignedValue()
		{
			base.RollBackToAssignedValue();

			// The field is written directly, so rollback neither flags a user correction nor
			// raises ValueChanged.
			_dateValue = _assignedValue;

			OnPropertyChanged(nameof(DateValue));
		}

		protected override bool CheckValidation()
		{
			return _dateValue != null;
		}

		protected override void InitAssignedValue()
		{
			_assignedValue = _dateValue;
		}
	}
}
