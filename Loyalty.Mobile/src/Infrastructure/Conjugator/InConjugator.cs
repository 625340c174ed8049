/*
 * Three-way choice from the count's decimal text: Int after a final 1, ofInt after a final 2 to 4,
 * and ofInts otherwise. Endings of 11 also give ofInts, and the result is lowercased.
 */
using System.Linq;

namespace Loyalty.Mobile.Infrastructure.Conjugator
{
    public class InConjugator : BaseConjugator
    {
        public override string GetConjugation(int count, string ofInt, string Int, string ofInts)
        {
            string pointsConjugation;

            var inputString = count.ToString();

            // Catches 11, 111 and 211 before the ends-in-1 branch would give them Int.
            if (inputString.EndsWith(mIntsEnd))
            {
                pointsConjugation = ofInts;
            }
            else if (inputString.EndsWith(mIntEnd.ToString()))
            {// бонус
                pointsConjugation = Int;
            }
            else if (mOfIntEndsList.Any(i => inputString.EndsWith(i)))
            {// бонуса
                // The 11 check above misses 12 to 14. Here 12 % 100 = 12 gives ofInts, while 22 %
                // 100 = 22 and 102 % 100 = 2 give ofInt.
                if (count % 100 > 10 && count % 100 < 20)
                {
                    pointsConjugation = ofInts;
                }
                else
                {
                    pointsConjugation = ofInt;
                }
            }
            else
            {// бонусов
                pointsConjugation = ofInts;
            }

            return pointsConjugation.ToLower();
        }
    }
}
