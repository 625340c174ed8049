/*
 * A profile text field. Incoming text is trimmed at the start, cut to a maximum length and
 * stripped of characters outside the allowed sets before it is stored. The last accepted text is
 * kept as the assigned value, so validation, apply and rollback move between the edited text and
 * the assigned text. Each real change records whether the user corrected the field, refreshes
 * IsValid and raises ValueChanged.
 */
using System;
using System.Text.RegularExpressions;

namespace Loyalty.Mobile.ViewModels.Profile
{
    public class StringPropertyViewModel : PropertyViewModel
    {
        private string mAssignedValue;
        private string mStringValue;
        private bool mIsEmptyValue;

        public string StringValue
        {
            get => mStringValue;
            // The setter never stores the value as given; CoerceStringValue decides what is kept.
            set => CoerceStringValue(value);
        }

        public bool IsEmptyValue
        {
            get => mIsEmptyValue;
            set => SetProperty(ref mIsEmptyValue, value);
        }
        public StringPropertyViewModel()
        {
            IsEmptyValue = true;
        }
        public StringPropertyViewModel(PropertyViewModel dependency)
                    : base(dependency)
        { }

        protected void CoerceStringValue(string value)
        {
            // Length is cut before trimming, so input with leading spaces can end shorter than the
            // limit after TrimStart.
            var tmp = value?.Length > Constants.cLengthRestriction ? value?.Substring(0, Constants.cLengthRestriction)?.TrimStart() : value?.TrimStart();
            if (!string.IsNullOrEmpty(tmp))
            {
                // The allowed character-class patterns are joined with "|" and inserted into the
                // exclusion pattern. Every match is then removed.
                tmp = Regex.Replace(tmp, string.Format(Constants.cExcludeInvalidCharsPattern, (Constants.cTechnicalCharsPattern + "|" + Constants.cLatinicCharsPattern + "|" + Constants.cCyrillicCharsPattern + "|" + Constants.cCyrillicKazakoCharsPattern + "|" + Constants.cCyrillicUzCharsPattern)), string.Empty);
            }
            // When the kept text differs from the input, a StringValue notification lets the bound
            // control show the corrected text. A null input never triggers it.
            if (tmp != null && !tmp.Equals(value))
            {
                OnPropertyChanged(nameof(StringValue));

            }
            IsEmptyValue = string.IsNullOrEmpty(tmp);
            // IsEmptyValue is updated even when the text is unchanged; everything after this runs
            // only on a real change.
            if (mStringValue == tmp)
            {
                return;
            }
            mStringValue = tmp;
            // Corrected means the text differs from the assigned value; with no assigned value,
            // any non-empty text counts.
            IsCorrectedByUser = string.IsNullOrEmpty(mAssignedValue) ? !string.IsNullOrEmpty(tmp) : !mAssignedValue.Equals(tmp);
            OnPropertyChanged(nameof(IsValid));
            ValueChanged?.Invoke(this, EventArgs.Empty);
        }

        protected override bool CheckValidation()
        {
            // Blank or whitespace-only text passes for an optional field, skipping both the custom
            // check and Pattern.
            if (string.IsNullOrEmpty(mStringValue?.Trim()) && !IsRequired)
            {
                return true;
            }
            else
            {
                bool isValidate = CheckValidationFunc == null || CheckValidationFunc.Invoke();
                if (string.IsNullOrEmpty(Pattern))
                {
                    return IsRequired ? !string.IsNullOrEmpty(mStringValue?.Trim()) && isValidate : isValidate;                    
                }
                // Pattern is applied to the trimmed text; null text is matched as an empty string.
                return Regex.IsMatch(mStringValue?.Trim() ?? string.Empty, Pattern) && isValidate;
            }
        }

        public override void ApplyAssignedValue()
        {
            // A valid edit becomes the new assigned value. An invalid one is discarded by
            // restoring the assigned text, without a StringValue notification.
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
            mAssignedValue = mStringValue;
        }

        public override void RollBackToAssignedValue()
        {
            // The base rollback runs first; then the text is restored and a notification refreshes
            // the bound control.
            base.RollBackToAssignedValue();
            mStringValue = mAssignedValue;
            OnPropertyChanged(nameof(StringValue));
        }

        public override void DependencyValueChanged(object sender, System.EventArgs args)
        {
            OnPropertyChanged(nameof(IsValid));
        }

        public override void Reset()
        {
            // Goes through the setter, so null is coerced and IsEmptyValue becomes true. Change
            // events fire only if the text was non-empty.
            StringValue = null;
        }
    }
}
