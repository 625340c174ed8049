/*
 * Chooses the word form that follows a number by passing three resource strings to one of two
 * injected strategies. InConjugator handles day counts after "in" and category counts.
 * DuringConjugator handles day counts for "during".
 */
using Loyalty.Mobile.Resources;

namespace Loyalty.Mobile.Infrastructure.Conjugator
{
    public class Conjugator
    {
        private IConjugator mInConjugator;
        private IConjugator mRestConjugator;

        public Conjugator(InConjugator inConjugator, DuringConjugator restConjugator)
        {
            mInConjugator = inConjugator;
            mRestConjugator = restConjugator;
        }

        public string GetInDayConjugation(int dayCount)
        {
            return mInConjugator.GetConjugation(
                dayCount,
                AppResources.OfDay,
                AppResources.Day,
                AppResources.OfDays);
        }

        public string GetDuringDayConjugation(int dayCount)
        {
            // The first and third arguments are both OfDays. DuringConjugator never reads its
            // ofInt argument, so 21 gives OfDay and 5 or 11 give OfDays, lowercased.
            return mRestConjugator.GetConjugation(
                dayCount,
                AppResources.OfDays,
                AppResources.OfDay,
                AppResources.OfDays);
        }

        /// <summary>
        /// The caller supplies all three forms, so any noun can use the same rule set.
        /// </summary>
        public string GetInCategoryConjugation(int categoryCount, string ofInt, string Int, string ofInts)
        {
            return mInConjugator.GetConjugation(categoryCount, ofInt, Int, ofInts);
        }
    }
}
