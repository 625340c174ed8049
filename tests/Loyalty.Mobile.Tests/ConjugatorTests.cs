/*
 * Checks the two conjugators against Russian plural rules: each case passes three word forms and a
 * count, and expects one of those forms back in lower case.
 */
using Loyalty.Mobile.Infrastructure.Conjugator;
using Xunit;

namespace Loyalty.Mobile.Tests
{
    public class ConjugatorTests
    {
        [Theory]
        [InlineData(1, "бонус")]
        [InlineData(3, "бонуса")]
        [InlineData(5, "бонусов")]
        [InlineData(11, "бонусов")]
        [InlineData(112, "бонусов")]
        public void InConjugatorPicksTheRussianPluralForm(int count, string expected)
        {
            Assert.Equal(expected, new InConjugator().GetConjugation(count, "Бонуса", "Бонус", "Бонусов"));
        }

        /// <summary>
        /// A count of 11 is a teen, so it takes the last form rather than the form for counts
        /// ending in one.
        /// </summary>
        [Theory]
        [InlineData(1, "дня")]
        [InlineData(11, "дней")]
        [InlineData(3, "дней")]
        public void DuringConjugatorUsesTheSingularOnlyForCountsEndingInOne(int count, string expected)
        {
            Assert.Equal(expected, new DuringConjugator().GetConjugation(count, "дней", "дня", "дней"));
        }
    }
}
