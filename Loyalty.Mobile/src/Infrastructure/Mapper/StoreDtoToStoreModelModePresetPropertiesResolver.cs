/*
 * Resolves a store's preset property list from its Mode. The Mode is mapped with the context
 * mapper, tagged as MODE with the store's ID, and then appended to the destination's own list.
 */
using AutoMapper;
using Loyalty.Mobile.DAL.Model;
using Loyalty.Mobile.Enums;
using Loyalty.Mobile.Services.DTOs;
using System.Collections.Generic;
using System.Linq;

namespace Loyalty.Mobile.Infrastructure.Mapper
{
    public class StoreDtoToStoreModelModePresetPropertiesResolver : IValueResolver<StoreDTO, StoreModel, IList<PresetStorePropertyModel>>
    {
        public IList<PresetStorePropertyModel> Resolve(StoreDTO source, StoreModel destination, IList<PresetStorePropertyModel> destMember, ResolutionContext context)
        {
            // Without a Mode, a new empty list is returned and the destination's existing list is
            // left unchanged.
            if (source.Mode == null)
                return Enumerable.Empty<PresetStorePropertyModel>().ToList();

            var presetProperty = context.Mapper.Map<PresetStorePropertyModel>(source.Mode);

            presetProperty.PresetPropertyType = PresetPropertyType.MODE.ToString();
            presetProperty.StoreId = source.ID;

            if (destination.PresetProperties == null)
                destination.PresetProperties = new List<PresetStorePropertyModel>();

            // This appends rather than replaces, so mapping onto the same destination again adds
            // another MODE entry.
            destination.PresetProperties.Add(presetProperty);

            return destination.PresetProperties;
        }
    }
}
