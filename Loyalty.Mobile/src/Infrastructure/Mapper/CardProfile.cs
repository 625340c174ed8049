/*
 * Registers AutoMapper maps carrying cards from service DTO to stored model, to view model and
 * back, matching other members by name.
 */
using AutoMapper;
using Loyalty.Mobile.DAL.Model;
using Loyalty.Mobile.Services.DTOs;
using Loyalty.Mobile.ViewModels;

namespace Loyalty.Mobile.Infrastructure.Mapper
{
    public class CardProfile : Profile
    {
        public CardProfile()
        {
            CreateMap<CardDTO, CardModel>()
                .ForMember(dest => dest.Id, opt => opt.MapFrom(src => src.ID));

            // IsPermanent is always false after this map, whatever the model holds.
            CreateMap<CardModel, CardViewModel>()
                .ForMember(dest => dest.IsPermanent, opt => opt.MapFrom(src => false));

            CreateMap<CardViewModel, CardModel>();
        }
    }
}
