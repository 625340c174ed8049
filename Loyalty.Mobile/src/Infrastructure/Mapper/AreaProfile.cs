/*
 * Registers AutoMapper maps that turn an AreaDTO into an AreaModel and an AreaModel into an
 * AreaItemViewModel.
 */
using AutoMapper;
using Loyalty.Mobile.DAL.Model;
using Loyalty.Mobile.Services.DTOs;
using Loyalty.Mobile.ViewModels;

namespace Loyalty.Mobile.Infrastructure.Mapper
{
    public class AreaProfile : Profile
    {
        public AreaProfile()
        {
            CreateMap<AreaDTO, AreaModel>();
            CreateMap<AreaModel, AreaItemViewModel>();
        }
    }
}
