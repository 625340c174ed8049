/*
 * Maps localities from DTO to model, then from model to either a list item view model or a
 * property value view model, matching members by name.
 */
using AutoMapper;
using Loyalty.Mobile.DAL.Model;
using Loyalty.Mobile.Services.DTOs;
using Loyalty.Mobile.ViewModels;
using Loyalty.Mobile.ViewModels.Profile;

namespace Loyalty.Mobile.Infrastructure.Mapper
{
    public class LocalityProfile : Profile
    {
        public LocalityProfile()
        {
            CreateMap<LocalityDTO, LocalityModel>();
            CreateMap<LocalityModel, LocalityItemViewModel>();
            CreateMap<LocalityModel, PropertyValueViewModel>();
        }
    }
}
