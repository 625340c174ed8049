/*
 * Builds string rows from DTOs and turns them back into upload DTOs. A DTO that fails the
 * PhonePropertyChecker check has its Value set to null on the DTO itself before the row is built.
 */
using Loyalty.Mobile.Enums;
using Loyalty.Mobile.Exceptions;
using Loyalty.Mobile.Services.DTOs;
using System;

namespace Loyalty.Mobile.ViewModels.Profile
{
    public class StringPropertyConstructor : PropertyConstructor
    {
        public StringPropertyConstructor()
        {
            Type = PropertyTypes.String;

            _propertyChecker = new PhonePropertyChecker();
        }

        /// <summary>
        /// The cast to string succeeds because a non-string Value has already been set to null. For
        /// example, a Value of 42 yields a StringValue of null.
        /// </summary>
        public override PropertyViewModel Construct(PropertyDTO dto)
        {
            if (!_propertyChecker.Check(dto))
            {
                dto.Value = null;
            }

            StringPropertyViewModel stringVM = new StringPropertyViewModel
            {
                StringValue = (string)dto.Value,
                IsCorrectedByUser = false,
            };
            stringVM.Init();

            return stringVM;
        }

        /// <summary>
        /// Any other view model type throws InvalidCastException. The upload value is the
        /// StringValue trimmed, and a null StringValue stays null.
        /// </summary>
        public override UploadingPropertyDTO ConstructBack(PropertyViewModel viewModel)
        {
            if (!(viewModel is StringPropertyViewModel stringVM))
            {
                throw new InvalidCastException();
            }

            UploadingPropertyDTO dto = base.ConstructBack(viewModel);
            dto.Value = stringVM.StringValue?.Trim();

            return dto;
        }
    }
}
