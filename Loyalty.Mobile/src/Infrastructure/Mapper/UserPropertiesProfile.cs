/*
 * Maps user profile properties between DTOs and view models. The concrete view-model or upload-DTO
 * object is created by the IPropertyCustructor whose Type equals the property's Type. The forward
 * map then fills the common members, and for the password field it uses the customer provider's
 * description in place of the DTO's. Both directions fail with NotImplementedException when no
 * constructor matches a type.
 */
using AutoMapper;
using Loyalty.Mobile.Enums;
using Loyalty.Mobile.Providers;
using Loyalty.Mobile.Resources;
using Loyalty.Mobile.Services.DTOs;
using Loyalty.Mobile.ViewModels.Profile;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Loyalty.Mobile.Infrastructure.Mapper
{
    public class UserPropertiesProfile : Profile
    {
        public UserPropertiesProfile(
            ICustomerProvider customerProvider,
            IEnumerable<IPropertyCustructor> propertyConstructors)
        {
            CreateMap<PropertyValueDTO, PropertyValueViewModel>();
            CreateMap<PropertyValueViewModel, PropertyValueDTO>();
            CreateMap<LocalityDTO, PropertyValueViewModel>();

            CreateMap<PropertyDTO, PropertyViewModel>()
                .ConstructUsing((dto, context) =>
                {
                    // If several constructors share a Type, the first in the injected sequence
                    // wins; none throws NotImplementedException.
                    var constructor = propertyConstructors.FirstOrDefault(x => x.Type.Equals(dto.Type));

                    if (constructor == null)
                        throw new NotImplementedException("Конструктор типа не реализован");

                    return constructor.Construct(dto);

                })
                .ForMember(
                    dst => dst.Id,
                    opt => opt.MapFrom(src => src.Id))
                .ForMember(
                    dst => dst.Name,
                    opt => opt.MapFrom(src => src.Name))
                .ForMember(
                    dst => dst.Description,
                    opt => opt.MapFrom(src => src.Id.Equals("Password")
                        && !string.IsNullOrEmpty(customerProvider.PasswordDescription)
                            ? customerProvider.PasswordDescription
                            : src.Description))
                .ForMember(
                    dst => dst.Type,
                    opt => opt.MapFrom(src => src.Type))
                .ForMember(
                    dst => dst.IsRequired,
                    opt => opt.MapFrom(src => src.IsRequired))
                .ForMember(
                    dst => dst.ReadOnly,
                    opt => opt.MapFrom(src => src.ReadOnly))
                .ForMember(
                    dst => dst.Pattern,
                    opt => opt.MapFrom(src => src.Pattern));

            // Going back to an upload DTO, ConstructBack builds the object; no member mappings are
            // configured here, so everything beyond construction relies on AutoMapper's same-name
            // convention.
            CreateMap<PropertyViewModel, UploadingPropertyDTO>()
                .ConstructUsing((viewModel, context) =>
                {
                    var constructor = propertyConstructors.FirstOrDefault(x => x.Type.Equals(viewModel.Type));

                    if (constructor == null)
                        throw new NotImplementedException("Конструктор типа не реализован");

                    return constructor.ConstructBack(viewModel);
                });
        }
    }
}
