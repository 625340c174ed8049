/*
 * Configures AutoMapper for favorite categories: the info view model's Source is built as an HTML
 * page by one resolver that holds the customer provider's image path, and each category view model
 * is marked chosen by its selection date.
 */
using AutoMapper;
using Loyalty.Mobile.Extensions;
using Loyalty.Mobile.Providers;
using Loyalty.Mobile.Services.DTOs;
using Loyalty.Mobile.ViewModels;

namespace Loyalty.Mobile.Infrastructure.Mapper
{
    public class FavoriteCategoriesProfile : Profile
    {
        public FavoriteCategoriesProfile(ICustomerProvider customerProvider)
        {
            var resolver = new FavoriteCategoryResolver(customerProvider.ImagePath);

            CreateMap<FavoriteCategoriesDTO, FavoriteCategoryInfoViewModel>()
                .ForMember<Xamarin.Forms.WebViewSource>
                (
                    dst => dst.Source,
                    opt => opt.MapFrom(resolver)
                );

            CreateMap<FavoriteCategoryDTO, FavoriteCategoryViewModel>()
                .ForMember(dst => dst.IsChoosen, opt => opt.MapFrom(src => src.DateSelect != null))
                .AfterMap((dto, viewModel) => viewModel.CommitChanges());
            ;
        }

    }
}
