/*
 * Builds the store view model's single preset property from the DTO's Mode through the context
 * mapper and marks it as MODE; a store without a Mode gets null.
 */
using AutoMapper;
using Loyalty.Mobile.Enums;
using Loyalty.Mobile.Services.DTOs;
using Loyalty.Mobile.ViewModels.Stores;

namespace Loyalty.Mobile.Infrastructure.Mapper
{
    public class StoreDtoToStoreViewModelModePresetPropertyResolver : IValueResolver<StoreDTO, StoreViewModel, StorePresetPropertyViewModel>
    {
        public StorePresetPropertyViewModel Resolve(StoreDTO source, StoreViewModel destination, StorePresetPropertyViewModel destMember, ResolutionContext context)
        {
            if (source.Mode == null)
                return null;

            var presetModel = context.Mapper.Map<StorePresetPropertyViewModel>(source.Mode);
            
            // Unlike the DAL model, the view model stores the enum value itself rather than its
            // string name.
            presetModel.PresetPropertyType = PresetPropertyType.MODE;
            
            return presetModel;
        }
    }
}
