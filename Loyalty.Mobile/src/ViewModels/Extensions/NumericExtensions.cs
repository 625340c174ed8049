using System;
using System.Text.RegularExpressions;

namespace Loyalty.Mobile.ViewModels.Extensions
{
    public static class NumericExtensions
    {
        /// <summary>
        /// Bonuses with accuracy digits after the point, e.g. 12.345 with accuracy 2 gives "12.35"
        /// (in the current culture). withSign puts "+" before a positive value and gives an empty
        /// string for zero, so the receipt hides a line without bonuses.
        /// </summary>
        public static string GetAccurateBonusesStringValue(this decimal value, int accuracy, bool withSign = false)
        {
            var rounded = Math.Round(value, accuracy, MidpointRounding.AwayFromZero);
            if (withSign && rounded == 0)
                return string.Empty;

            var text = rounded.ToString("F" + accuracy);
            return withSign && rounded > 0 ? "+" + text : text;
        }

        /// <summary>
        /// The size of a discount or amount whatever its sign.
        /// </summary>
        public static decimal ExtensionsDecimal(this decimal value) => Math.Abs(value);

        /// <summary>
        /// An empty pattern matches anything.
        /// </summary>
        public static bool IsMatchedRegex(this string value, string pattern)
        {
            return string.IsNullOrEmpty(pattern) || Regex.IsMatch(value ?? string.Empty, pattern);
        }
    }

    public static class IntExtensions
    {
        /// <summary>
        /// The server's limit, or the default when it sends none.
        /// </summary>
        public static int GetFeedbackAttachmentsCount(int count) => count > 0 ? count : Constants.cFeedbackDefaultAttachmentsCount;

        public static int GetFeedbackAttachmentKBytesCount(int kBytes) => kBytes > 0 ? kBytes : Constants.cFeedbackDefaultAttachementKByteCount;
    }
}
