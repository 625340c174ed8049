using System;
using Loyalty.Mobile.Enums;
using Loyalty.Mobile.Providers;
using Loyalty.Mobile.Services.DTOs;

namespace Loyalty.Mobile.ViewModels.Profile
{
    /// <summary>
    /// Construct <see cref="PhonePropertyViewModel"/> from <see cref="PropertyDTO"/>,
    /// in case if received value doesn't represent string value, the value of result property is to be null
    /// </summary>
    public class PhonePropertyConstructor : PropertyConstructor
    {
        private readonly ICustomerProvider _CustomerProvider;

        public PhonePropertyConstructor(ICustomerProvider customerProvider)
        {
            Type = PropertyTypes.Phone;
            _propertyChecker = new PhonePropertyChecker();
            _CustomerProvider = customerProvider;
        }

        public override PropertyViewModel Construct(PropertyDTO dto)
        {
            if (!_propertyChecker.Check(dto))
            {
                // A value that fails the phone check is dropped, so the view model starts empty.
                dto.Value = null;
            }

            var viewModel = new PhonePropertyViewModel(_CustomerProvider);
            if (dto.Value is string value)
            {
                // Strips the number prefix for editing and keeps the country code the check needs;
                // for example, with the prefix "+", "+998901234567" becomes "998901234567".
                viewModel.StringValue = value.Replace(_CustomerProvider.PhoneNumberPrefix, string.Empty);
            }

            // Setting StringValue above marks the value as user-corrected, so that flag is cleared
            // for server-supplied values.
            viewModel.IsCorrectedByUser = false;
            viewModel.Init();
            return viewModel;
        }

        public override UploadingPropertyDTO ConstructBack(PropertyViewModel viewModel)
        {
            if (!(viewModel is PhonePropertyViewModel phoneProperty))
            {
                // Only phone view models can be converted back by this constructor.
                throw new InvalidCastException();
            }

            var dto = base.ConstructBack(viewModel);
            dto.Value = phoneProperty.StringValue;
            return dto;
        }
    }
}
