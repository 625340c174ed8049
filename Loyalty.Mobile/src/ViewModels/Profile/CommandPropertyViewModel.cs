/*
 * Base for profile rows that show a caption and run a command instead of holding a value; it
 * reports the Label type, always validates, and ignores apply and initialization.
 */
using Loyalty.Mobile.Enums;
using System;
using System.Windows.Input;
using Xamarin.Forms;

namespace Loyalty.Mobile.ViewModels.Profile
{
	public class CommandPropertyViewModel : PropertyViewModel
	{
		public string Caption { get; set; }

		public ICommand Command { get; set; }

		public CommandPropertyViewModel()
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
