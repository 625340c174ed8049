/*
 * Two-way choice from the count's decimal text: an ending of 1 but not 11 gives Int, and anything
 * else gives ofInts. The ofInt argument is never used, and the result is lowercased.
 */
namespace Loyalty.Mobile.Infrastructure.Conjugator
{
    public class DuringConjugator : BaseConjugator
    {
        public override string GetConjugation(int count, string ofInt, string Int, string ofInts)
        {
            string pointsConjugation;

            var inputString = count.ToString();

            // Must come first, because 11 and 111 also end in 1.
            if (inputString.EndsWith(mIntsEnd))
            {
                pointsConjugation = ofInts;
            }
            else if (inputString.EndsWith(mIntEnd.ToString()))
            {// бонуса
                pointsConjugation = Int;
            }
            else
            {// бонусов
                pointsConjugation = ofInts;
            }

            return pointsConjugation.ToLower();
        }
    }
}
