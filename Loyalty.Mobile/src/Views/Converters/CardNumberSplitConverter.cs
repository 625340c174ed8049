/*
 * Masks a card-number string for display, replacing every character before the last
 * LastVisibleDigitsCount with '*', then optionally splitting the result into space-separated
 * groups of GroupPopulation characters. Convert masks first and groups second, so the grouping
 * counts the asterisks too.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;

namespace Loyalty.Mobile.Views.Converters
{
    public class CardNumberSplitConverter : ConverterBase<CardNumberSplitConverter>
    {
        public int? LastVisibleDigitsCount { get; set; }

        public int? GroupPopulation { get; set; }

        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Input that is not a string, or is empty, is returned unchanged.
            if(!(value is string source) || string.IsNullOrEmpty(source))
            {
                return value;
            }

            string asteriskedNumber = GetAsteriskedNumber(source);

            if (!GroupPopulation.HasValue)
            {
                return asteriskedNumber;
            }

            return GetDivided(asteriskedNumber, GroupPopulation.Value);
        }

        private string GetAsteriskedNumber(string source)
        {
            string sourceData = source;

            if(string.IsNullOrEmpty(sourceData))
            {
                return source;
            }

            // With N=4, "1234567890123456" matches "3456" at index 12, giving "************3456".
            // Input shorter than N fails the match and stays unmasked. Without N, the open pattern
            // matches from index 0, so nothing is masked.
            string pattern = LastVisibleDigitsCount.HasValue ? $".{{{LastVisibleDigitsCount}}}\\Z" : ".{0,}\\Z";
            var match = Regex.Match(sourceData, pattern);
            if (!match.Success)
            {
                return source;
            }

            string temp = sourceData.Substring(0, match.Index);
            return new string('*', temp.Length) + match.Value;
        }

        private string GetDivided(string source, int groupedBy)
        {
            int subgroupsCount = source.Length / groupedBy;
            for(int i = 1; i < subgroupsCount; i++)
            {
                // Each earlier insert shifts later positions by one, hence the added i - 1. With
                // 16 characters in groups of 4, spaces go in at 4, 9 and 14. Leftover characters
                // stay with the last group, and no trailing space is added.
                source = source.Insert(groupedBy * i + i - 1, " ");
            }

            return source;
        }
    }
}
