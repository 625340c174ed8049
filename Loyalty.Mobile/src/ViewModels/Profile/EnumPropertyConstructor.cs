/*
 * Converts single-choice enum properties between transfer objects and view models. Construct
 * deserializes the stored value from its JSON text and maps the allowed values through the _mapper
 * property. It then selects the entry whose Id matches and builds a locality-aware view model when
 * the property id is "Locality". ConstructBack puts the selected entry on the upload object from
 * the base constructor. Construct calls no checker and needs _mapper set before its first call.
 */
using AutoMapper;
using Loyalty.Mobile.Enums;
using Loyalty.Mobile.Services;
using Loyalty.Mobile.Services.DTOs;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using Loyalty.Mobile.Views.Infrastructure;

namespace Loyalty.Mobile.ViewModels.Profile
{
	public class EnumPropertyConstructor : PropertyConstructor
	{
		private readonly LocalityUpdateService _localityUpdateService;
		private readonly IViewNavigation _viewNavigation;

		public IMapper _mapper { get; set; }
		public IMapper Mapper { get; set; }
		public EnumPropertyConstructor(IViewNavigation viewNavigation, LocalityUpdateService localityUpdateService)
		{
			_localityUpdateService = localityUpdateService;
			_viewNavigation = viewNavigation;
			Type = PropertyTypes.Enum;
		}

		public override PropertyViewModel Construct(PropertyDTO dto)
		{
			var values = dto.Values;
			// The value is round-tripped through its string form so a server JSON object becomes a
			// PropertyValueViewModel; a null value leaves nothing selected.
			var propertyValue = dto.Value != null ? JsonConvert.DeserializeObject<PropertyValueViewModel>(dto.Value.ToString()) : null;
			var viewModelItems = _mapper.Map<IEnumerable<PropertyValueViewModel>>(values);
			PropertyValueViewModel selectedValue = null;

			if (propertyValue != null)
			{
				// Matching is by Id only, so the selection is the instance from the mapped list,
				// which the view model's reference comparison then recognises.
				selectedValue =
					viewModelItems.FirstOrDefault(x =>
						x.Id == propertyValue.Id);
			}

			EnumPropertyViewModel viewModel;

			if (dto.Id.Equals("Locality"))
			{
				viewModel = new LocalityUpdateableEnumPropertyViewModel(_viewNavigation, _localityUpdateService)
				{
					Values = viewModelItems ?? Enumerable.Empty<PropertyValueViewModel>(),
					EnumValue = selectedValue,
				};
			}
			else
			{
				viewModel = new EnumPropertyViewModel()
				{
					Values = viewModelItems ?? Enumerable.Empty<PropertyValueViewModel>(),
					EnumValue = selectedValue,
				};
			}

			// Cleared after the initializer because assigning EnumValue marks the property as
			// corrected.
			viewModel.IsCorrectedByUser = false;
			viewModel.Init();

			return viewModel;
		}

		public override Services.DTOs.UploadingPropertyDTO ConstructBack(PropertyViewModel viewModel)
		{
			var enumPropVM = viewModel as EnumPropertyViewModel;

			if (enumPropVM == null)
				throw new InvalidCastException();

			var dto = base.ConstructBack(viewModel);
			// The whole selected entry, or null, goes into Value.
			dto.Value = enumPropVM.EnumValue;

			return dto;
		}
	}
}
