/*
 * Converts the server's relative countdown into an absolute local expiry time when stored, then
 * back into remaining seconds each time a view model is mapped.
 */
using AutoMapper;
using Loyalty.Mobile.DAL.Model;
using Loyalty.Mobile.Services.DTOs;
using Loyalty.Mobile.ViewModels;
using System;

namespace Loyalty.Mobile.Infrastructure.Mapper
{
    public class OneTimeCodeProfile : Profile
    {
        public OneTimeCodeProfile()
        {
            CreateMap<OneTimeCodeDTO, OneTimeCodeModel>()
                .ForMember(dst => dst.ExpirationDateTime, opt => opt.MapFrom(src => DateTime.Now.AddSeconds(src.CountDown)));

            CreateMap<OneTimeCodeModel, OneTimeCodeInfoViewModel>()
                .ForMember(dst => dst.CountDown, opt => opt.MapFrom(src => (src.ExpirationDateTime - DateTime.Now).TotalSeconds));
        }
    }
}
