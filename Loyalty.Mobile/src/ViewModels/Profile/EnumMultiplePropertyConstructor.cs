/*
 * Reuses the single-choice enum constructor unchanged, except that it reports EnumMultiple as its
 * type, so values are built and sent back the same way.
 */
using AutoMapper;
using Loyalty.Mobile.Enums;
using Loyalty.Mobile.Services.Abstract;
using Loyalty.Mobile.Services.DTOs;
using Newtonsoft.Json;
using Loyalty.Mobile.Views.Infrastructure;
using Loyalty.Mobile.Services;

namespace Loyalty.Mobile.ViewModels.Profile
{
	public class EnumMultiplePropertyConstructor : EnumPropertyConstructor
	{
		public EnumMultiplePropertyConstructor(IViewNavigation viewNavigation, LocalityUpdateService localityUpdateService) : base(viewNavigation, localityUpdateService)
		{
			Type = PropertyTypes.EnumMultiple;
		}
	}	
}
