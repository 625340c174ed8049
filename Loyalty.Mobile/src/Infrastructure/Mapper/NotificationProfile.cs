/*
 * Maps notification DTOs to stored notification models, then models to view models. The view model
 * instance comes from the injected factory, so the caller controls how it is constructed, and
 * AutoMapper then fills Title, IsPermanent and Source.
 */
using AutoMapper;
using Loyalty.Mobile.DAL.Model;
using Loyalty.Mobile.Services.DTOs;
using Loyalty.Mobile.ViewModels;
using Xamarin.Forms;

namespace Loyalty.Mobile.Infrastructure.Mapper
{
    public class NotificationProfile : Profile
    {
        public NotificationProfile(System.Func<NotificationViewModel> resolver)
        {
            CreateMap<NotificationRefDTO, NotificationModel>()
                .ForMember(dest => dest.Id, opt => opt.MapFrom(src => src.ID))
                .ForMember(dest => dest.Date, opt => opt.MapFrom(src => src.DateTime));

            CreateMap<NotificationModel, NotificationViewModel>()
                .ConstructUsing((model, context) => resolver?.Invoke())
                .ForMember(dest => dest.Title, opt => opt.MapFrom(src => src.Subject))
                .ForMember(dest => dest.IsPermanent, opt => opt.MapFrom(src => false))
                .ForMember(dest => dest.Source, opt => opt.MapFrom(src => new HtmlWebViewSource { Html = src.Message ?? System.String.Empty }));
        }
    }
}
