/*
 * Maps bonus indicators from DTO to model, turning signed totals into non-negative figures, then
 * copies the model to a view model by matching names.
 */
using AutoMapper;
using Loyalty.Mobile.DAL.Model;
using Loyalty.Mobile.Services.DTOs;
using Loyalty.Mobile.ViewModels;
using System;

namespace Loyalty.Mobile.Infrastructure.Mapper
{
    public class IndicatorProfile : Profile
    {
        public IndicatorProfile()
        {
            CreateMap<IndicatorDTO, IndicatorModel>()
                .ForMember(dest => dest.Id, opt => opt.MapFrom(src => src.GetHashCode()))
                .ForMember(dest => dest.Amount, opt => opt.MapFrom(src => src.Amount > 0 ? src.Amount : 0))
                .ForMember(dest => dest.Bonus, opt => opt.MapFrom(src => Math.Abs(src.Inc)))
                .ForMember(dest => dest.BurnedBonuses, opt => opt.MapFrom(src => Math.Abs(src.Rtm)))
                .ForMember(dest => dest.SpentBonuses, opt => opt.MapFrom(src => Math.Abs(src.Pay)))
                .ForMember(dest => dest.SavedMoneyAmount, opt => opt.MapFrom(src => Math.Abs(src.SavedMoneyAmount)))
                .ForMember(dest => dest.BonusRate, opt => opt.MapFrom(src => src.Rate))
                .ForMember(dest => dest.Deferred, opt => opt.MapFrom(src => Math.Abs(src.Deferred)));
            ;

            CreateMap<IndicatorModel, IndicatorViewModel>();
        }
    }
}
