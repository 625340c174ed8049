/*
 * Builds the AutoMapper maps that turn store data from the web into internal store models and into
 * store view models for display. Both view-model maps, from StoreModel and from StoreDTO, finish
 * with the same after-map step, SetDefaultProperties, which adds permanent header rows to the
 * front of the view model's Properties list. That step reads settingsUpdateService.Settings each
 * time a map runs, so a settings change affects later mappings. It also uses the Mode member, so
 * Mode has to be set before the after-map runs.
 */
using Autofac;
using AutoMapper;
using Loyalty.Mobile.DAL.Model;
using Loyalty.Mobile.Enums;
using Loyalty.Mobile.Services.Abstract;
using Loyalty.Mobile.Services.DTOs;
using Loyalty.Mobile.ViewModels.Stores;
using System.Linq;

namespace Loyalty.Mobile.Infrastructure.Mapper
{
    public class StoreProfile : Profile
    {
        public StoreProfile(
            ILifetimeScope resolvingScope,
            ISettingsUpdateService settingsUpdateService)
        {
            CreateMap<StoreBasePropertyDTO, PresetStorePropertyModel>();

            CreateMap<PresetStorePropertyModel, StorePresetPropertyViewModel>();

            // Модель приходящая из веба к внутреннему представлению

            CreateMap<StoreDTO, StoreModel>()
                .ForMember(dst => dst.Id, opt => opt.MapFrom(src => src.ID))
                .ForMember(dst => dst.CoordX, opt => opt.MapFrom(src => src.MapX))
                .ForMember(dst => dst.CoordY, opt => opt.MapFrom(src => src.MapY))
                .ForMember(dst => dst.Name, opt => opt.MapFrom(src => src.Name ?? string.Empty))
                .ForMember(dst => dst.Address, opt => opt.MapFrom(src => src.Address ?? string.Empty))
                .ForMember(
                    dst => dst.PresetProperties,
                    opt => opt.MapFrom<StoreDtoToStoreModelModePresetPropertiesResolver>());

            // Id is excluded from this map, so the destination keeps the Id it already has instead
            // of taking one from the DTO.
            CreateMap<StorePropertyDTO, StorePropertyModel>()
                .ForMember(
                    dest => dest.Id,
                    opt => opt.Ignore());

            CreateMap<StoreBasePropertyDTO, StorePresetPropertyViewModel>();

            CreateMap<StoreModel, StoreViewModel>()
                .ForMember(
                    dst => dst.Mode,
                    opt => opt.MapFrom(src => src.PresetProperties.FirstOrDefault(x => x.PresetPropertyType.Equals(PresetPropertyType.MODE.ToString()))))
                .AfterMap((model, viewModel) =>
                {
                    // Missing settings count as "name not available", so the header row then shows
                    // the address.
                    SetDefaultProperties(viewModel, settingsUpdateService.Settings?.IsStoreNameAvailable ?? false);
                });

            CreateMap<StorePropertyModel, StorePropertyViewModel>();

            CreateMap<StoreDTO, StoreViewModel>()
                .ForMember(
                    dst => dst.Id,
                    opt => opt.MapFrom(src => src.ID))
                .ForMember(
                    dst => dst.CoordX,
                    opt => opt.MapFrom(src => src.MapX))
                .ForMember(
                    dst => dst.CoordY,
                    opt => opt.MapFrom(src => src.MapY))
                .ForMember(
                    dst => dst.Mode,
                    opt => opt.MapFrom<StoreDtoToStoreViewModelModePresetPropertyResolver>())
                .AfterMap((dto, viewModel) =>
                {
                    SetDefaultProperties(viewModel, settingsUpdateService.Settings?.IsStoreNameAvailable ?? false);
                });

            CreateMap<StoreViewModel, StoreInfoViewModel>();
        }

        /// <summary>
        /// Adds one or two permanent rows with negative Position values at indexes 0 and 1. For
        /// example, with the name available the rows are Name/store name, then Address/address.
        /// Without it but with a mode, they are Address/address, then mode name/value. With
        /// neither, only the address row is added. Only the head row gets a back-reference to the
        /// store.
        /// </summary>
        private void SetDefaultProperties(StoreViewModel viewModel, bool isStoreNameAvailable)
        {
            var isModeAvailable = viewModel.Mode != null;

            var headProperty = new StoreHeadPropertyViewModel
            {
                Name = isStoreNameAvailable
                    ? Resources.AppResources.Name
                    : Resources.AppResources.Address,
                Value = isStoreNameAvailable
                    ? viewModel.Name
                    : viewModel.Address,
                IsPermanent = true,
                StoreViewModel = viewModel,
                Position = -3
            };
            viewModel.Properties.Insert(0, headProperty);

            // Without the name, the second row comes from Mode, so a null Mode must stop here
            // before Mode.Name would be read.
            if (!isStoreNameAvailable && !isModeAvailable)
            {
                return;
            }

            var addressProperty = new StorePropertyViewModel
            {
                Name = isStoreNameAvailable
                    ? Resources.AppResources.Address
                    : viewModel.Mode.Name,
                Value = isStoreNameAvailable
                    ? viewModel.Address
                    : viewModel.Mode.Value,
                IsPermanent = true,
                Position = -2,
            };

            // Index 1 places this row directly after the head row inserted at index 0.
            viewModel.Properties.Insert(1, addressProperty);
        }
    }
}
