/*
 * Maps server settings to the settings model, passing both feedback attachment limits through
 * IntExtensions helpers instead of copying them directly; all other members follow AutoMapper's
 * default name matching.
 */
using AutoMapper;
using Loyalty.Mobile.Services.DTOs;
using Loyalty.Mobile.ViewModels;
using Loyalty.Mobile.ViewModels.Extensions;

namespace Loyalty.Mobile.Infrastructure.Mapper
{
    public class SettingsProfile : Profile
    {
        public SettingsProfile()
        {
            CreateMap<SettingsDTO, SettingsModel>()
                .ForMember(dst => dst.FeedbackAttachmentsCount, opt => opt.MapFrom(src => IntExtensions.GetFeedbackAttachmentsCount(src.FeedbackAttachmentsCount)))
                .ForMember(dst => dst.FeedbackAttachmentKBytesCount, opt => opt.MapFrom(src => IntExtensions.GetFeedbackAttachmentKBytesCount(src.FeedbackAttachmentKBytesCount)));
        }
    }
}
