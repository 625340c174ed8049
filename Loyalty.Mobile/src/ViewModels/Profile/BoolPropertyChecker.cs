/*
 * Validates and converts boolean profile properties between transfer objects and view models. The
 * checker accepts only a null or boolean value. The constructor uses it to blank out anything else
 * and builds a view model that defaults to false. On the way back it copies the edited value onto
 * the upload object produced by the base constructor.
 */
using Loyalty.Mobile.Enums;
using Loyalty.Mobile.Services.DTOs;
using System;

namespace Loyalty.Mobile.ViewModels.Profile
{
	public class BoolPropertyChecker : PropertyCheckBase
	{
		public BoolPropertyChecker()
		{
			PropertyType = PropertyTypes.Boolean;
		}

		public override bool Check(PropertyDTO propertyDTO)
		{
			if (propertyDTO.Value == null || propertyDTO.Value is bool) return true;
			else return false;
		}
	}

	public class BoolPropertyConstructor : PropertyConstructor
	{
		public BoolPropertyConstructor()
		{
			Type = PropertyTypes.Boolean;
			_propertyChecker = new BoolPropertyChecker();
		}
		
		public override PropertyViewModel Construct(PropertyDTO dto)
		{
			// A value of any other type is dropped here, so the later cast yields null and the
			// view model starts at false.
			if (!_propertyChecker.Check(dto))
				dto.Value = null;

			// IsCorrectedByUser is assigned after BooleanValue because the BooleanValue setter
			// flags a change as a user correction; the second assignment clears that flag for the
			// loaded value.
			var viewModel = new BoolPropertyViewModel
			{
				BooleanValue = (dto.Value as bool?) ?? false,
				IsCorrectedByUser = false,
			};
			viewModel.Init();

			return viewModel;
		}

		public override Services.DTOs.UploadingPropertyDTO ConstructBack(PropertyViewModel viewModel)
		{
			var boolPropVM = viewModel as BoolPropertyViewModel;

			if (boolPropVM == null)
				throw new InvalidCastException();

			var dto = base.ConstructBack(viewModel);
			dto.Value = boolPropVM.BooleanValue;

			return dto;
		}
	}
}
