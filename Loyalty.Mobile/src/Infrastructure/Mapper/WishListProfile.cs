/*
 * AutoMapper profile that maps wish-list goods both ways between the DAL model and the view model,
 * renaming Name to Title and copying IsGotten.
 */
using AutoMapper;
using Loyalty.Mobile.DAL.Repositories.Abstract;
using Loyalty.Mobile.ViewModels;

namespace Loyalty.Mobile.Infrastructure.Mapper
{
    public class WishListProfile : Profile
    {
        public IMapper Mapper { get; set; }

        public WishListProfile(IWishListRepository wishListRepository)
        {
            CreateMap<DAL.Model.WishListGoodModel, WishListGoodViewModel>()
                .ConstructUsing((model) => new WishListGoodViewModel(Mapper, wishListRepository))
                .ForMember(dst => dst.Title, opt => opt.MapFrom(src => src.Name))
                .ForMember(dst => dst.IsGotten, opt => opt.MapFrom(src => src.IsGotten));

            CreateMap<WishListGoodViewModel, DAL.Model.WishListGoodModel>()
                .ForMember(dst => dst.Name, opt => opt.MapFrom(src => src.Title))
                .ForMember(dst => dst.IsGotten, opt => opt.MapFrom(src => src.IsGotten));
        }
    }
}
