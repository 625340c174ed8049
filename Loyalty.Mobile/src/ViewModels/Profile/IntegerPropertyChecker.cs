/*
 * Validates and converts integer profile properties. The checker accepts null, int or long, and
 * the constructor nulls anything else. It narrows the value to int for the view model.
 * ConstructBack writes the edited value onto the upload object produced by the base constructor.
 */
using Loyalty.Mobile.Enums;
using Loyalty.Mobile.Services.DTOs;
using System;

namespace Loyalty.Mobile.ViewModels.Profile
{
	public class IntegerPropertyChecker : PropertyCheckBase
	{
		public IntegerPropertyChecker()
		{
			PropertyType = PropertyTypes.Integer;
		}

		public override bool Check(PropertyDTO propertyDTO)
		{
			if (propertyDTO.Value == null || propertyDTO.Value is int || propertyDTO.Value is long) return true;
			else return false;
		}
	}

	public class IntegerPropertyConstructor : PropertyConstructor
	{
		public IntegerPropertyConstructor()
		{
			Type = PropertyTypes.Integer;
			_propertyChecker = new IntegerPropertyChecker();
		}

		public override PropertyViewModel Construct(PropertyDTO dto)
		{
			if (!_propertyChecker.Check(dto))
				dto.Value = null;

			// IsCorrectedByUser follows IntValue because the IntValue setter sets it to true on a
			// real change; the later assignment clears it for the loaded value.
			var viewModel = new IntegerPropertyViewModel
			{
				IntValue = dto.Value != null ? (int?)(long)dto.Value : null,
				IsCorrectedByUser = false,
			};
			viewModel.Init();

			return viewModel;
		}

		public override Services.DTOs.UploadingPropertyDTO ConstructBack(PropertyViewModel viewModel)
		{
			var intPropVM = viewModel as IntegerPropertyViewModel;

			if (intPropVM == null)
				throw new InvalidCastException();

			var dto = base.ConstructBack(viewModel);
			dto.Value = intPropVM.IntValue;

			return dto;
		}
	}
}
