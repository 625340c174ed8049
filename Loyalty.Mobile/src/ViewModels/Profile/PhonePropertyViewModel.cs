/*
 * Holds an editable phone number as a string and validates it against a pattern built once from
 * the customer provider's country code, area code length and number length. An assigned value is
 * kept beside the edited one: ApplyAssignedValue commits a valid edit or reverts an invalid one,
 * and RollBackToAssignedValue discards edits.
 */
using System;
using System.Text.RegularExpressions;
using Loyalty.Mobile.Providers;

namespace Loyalty.Mobile.ViewModels.Profile
{
    public class PhonePropertyViewModel : PropertyViewModel
    {
        private string mAssignedValue;
        private readonly string mPhoneNumberValidationRegex;
        private string mStringValue;

        public string StringValue
        {
            get => mStringValue;
            // An unchanged value raises nothing and leaves IsCorrectedByUser alone. Any real
            // change refreshes IsValid, raises ValueChanged and marks the value as user-corrected.
            set
            {
                if (mStringValue == value)
                {
                    return;
                }

                mStringValue = value;
                OnPropertyChanged(nameof(IsValid));
                ValueChanged?.Invoke(this, EventArgs.Empty);
                IsCorrectedByUser = true;
            }
        }

        public PhonePropertyViewModel(ICustomerProvider customerProvider)
        {
            // With country code 998, area length 2 and number length 7, this gives
            // \A998\d{2}\d{7}\Z, which matches "998901234567" but not "99890123456".
            mPhoneNumberValidationRegex = @"\A"
                                         + customerProvider.PhoneCountryCode
                                         + @"\d"
                                         + @"{"
                                         + customerProvider.PhoneAreaCodeLength
                                         + @"}"
                                         + @"\d"
                                         + @"{"
                                         + customerProvider.PhoneNumberLength
                                         + @"}"
                                         + @"\Z";
        }

        protected override bool CheckValidation()
        {
            // Null or empty fails before the regex runs.
            if (string.IsNullOrEmpty(mStringValue))
            {
                return false;
            }

            return Regex.IsMatch(mStringValue, mPhoneNumberValidationRegex);
        }

        public override void ApplyAssignedValue()
        {
            // An invalid edit is replaced by the last assigned value instead of being committed.
            if (CheckValidation())
            {
                mAssignedValue = mStringValue;
            }
            else
            {
                mStringValue = mAssignedValue;
            }
            base.ApplyAssignedValue();
        }

        protected override void InitAssignedValue()
        {
            // Takes the current string as the baseline for later rollbacks.
            mAssignedValue = mStringValue;
        }

        public override void RollBackToAssignedValue()
        {
            // After the base rollback, the string is restored and StringValue is notified so the
            // bound view shows the old number.
            base.RollBackToAssignedValue();
            mStringValue = mAssignedValue;
            OnPropertyChanged(nameof(StringValue));
        }
    }
}
