/*
 * Validates and converts date profile properties. The checker accepts only null or a DateTime. The
 * constructor nulls any other value and builds a view model with the time stripped. ConstructBack
 * writes the chosen date onto the upload object from the base constructor.
 */
using Loyalty.Mobile.Enums;
using Loyalty.Mobile.Services.DTOs;
using System;

namespace Loyalty.Mobile.ViewModels.Profile
{
	public class DatePropertyChecker : PropertyCheckBase
	{
		public DatePropertyChecker()
		{
			PropertyType = PropertyTypes.Date;
		}

		public override bool Check(PropertyDTO propertyDTO)
		{
			if (propertyDTO.Value == null || propertyDTO.Value is DateTime) return true;
			else return false;
		}
	}

	public class DatePropertyConstructor : PropertyConstructor
	{
		public DatePropertyConstructor()
		{
			Type = PropertyTypes.Date;
			_propertyChecker = new DatePropertyChecker();
		}

		public override PropertyViewModel Construct(PropertyDTO dto)
		{
			if (!_propertyChecker.Check(dto))
				dto.Value = null;

			// Bounds are read from the local clock on each call: at 14:30 on some day, MinDate is
			// midnight of that calendar day a hundred years earlier and MaxDate is midnight of
			// today.
			var minDate = DateTime.Now.AddYears(-100);
			var inMinDate = minDate.Date;
			var maxDate = DateTime.Now;
			var inMaxDate = maxDate.Date;

			var viewModel = new DatePropertyViewModel(inMinDate, inMaxDate)
			{
				DateValue = (dto.Value as DateTime?)?.Date,
				IsCorrectedByUser = false
			};
			viewModel.Init();

			return viewModel;
		}

		public override Services.DTOs.UploadingPropertyDTO ConstructBack(PropertyViewModel viewModel)
		{
			var datePropVM = viewModel as DatePropertyViewModel;

			if (datePropVM == null)
				throw new InvalidCastException();

			var dto = base.ConstructBack(viewModel);
			dto.Value = datePropVM.DateValue;

			return dto;
		}
	}
}
