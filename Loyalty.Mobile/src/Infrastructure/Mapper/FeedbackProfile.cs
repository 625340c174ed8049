/*
 * Maps feedback reasons from DTO to model, keeping Index as Id, and then on to a view model.
 */
using AutoMapper;
using Loyalty.Mobile.DAL.Model;
using Loyalty.Mobile.ViewModels;
using System;
using Loyalty.Mobile.Services.DTOs;

namespace Loyalty.Mobile.Infrastructure.Mapper
{
    public class FeedbackProfile : Profile
    {
        public FeedbackProfile()
        {
            CreateMap<FeedbackReasonDTO, FeedbackReasonModel>()
                .ForMember(dst => dst.Id, opt => opt.MapFrom(src => src.Index));

            CreateMap<FeedbackReasonModel, FeedbackReasonViewModel>()
                .ForMember(dst => dst.Index, opt => opt.MapFrom(src => (byte)src.Id));
        }
    }
}
