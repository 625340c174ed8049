/*
 * Read-only profile row that shows StringValue as a Label; it always validates and does nothing on
 * apply or initialization.
 */
using Loyalty.Mobile.Enums;
using System;

namespace Loyalty.Mobile.ViewModels.Profile
{
	public class LabelPropertyViewModel : PropertyViewModel
	{
		public string StringValue { get; set; }

		public LabelPropertyViewModel()
		{
			Type = PropertyTypes.Label;
		}

		public override void ApplyAssignedValue()
		{
			return;
		}

		protected override bool CheckValidation()
		{
			return true;
		}

		protected override void InitAssignedValue()
		{
			return;
		}
	}
}
