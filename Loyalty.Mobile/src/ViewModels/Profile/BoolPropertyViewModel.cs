/*
 * Holds an editable boolean profile value beside the last accepted one. Setting a different value
 * marks it as user-corrected and raises ValueChanged. Because validation always passes,
 * ApplyAssignedValue commits the current value, and RollBackToAssignedValue restores the committed
 * one and notifies bindings.
 */
using System;

namespace Loyalty.Mobile.ViewModels.Profile
{
	public class BoolPropertyViewModel : PropertyViewModel
	{
		private bool mAssignedValue;

		private bool mBooleanValue;
		public bool BooleanValue
		{
			get => mBooleanValue;
			set
			{
				if (mBooleanValue == value)
					return;
				mBooleanValue = value;

				IsCorrectedByUser = true;

				ValueChanged?.Invoke(this, EventArgs.Empty);
			}
		}

		protected override bool CheckValidation()
		{
			return true;
		}

		public override void ApplyAssignedValue()
		{
			if (CheckValidation())
				mAssignedValue = mBooleanValue;
			else
				mBooleanValue = mAssignedValue;
			base.ApplyAssignedValue();
		}

		protected override void InitAssignedValue()
		{
			mAssignedValue = mBooleanValue;
		}

		public override void RollBackToAssignedValue()
		{
			base.RollBackToAssignedValue();

			mBooleanValue = mAssignedValue;

			OnPropertyChanged(nameof(BooleanValue));
		}
	}
}
