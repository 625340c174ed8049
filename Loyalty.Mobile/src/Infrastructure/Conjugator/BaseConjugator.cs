/*
 * Shared digit endings that subclasses compare against the decimal text of a count: 2 to 4, a
 * single 1, and 11.
 */
using System.Collections.Generic;

namespace Loyalty.Mobile.Infrastructure.Conjugator
{
    public abstract class BaseConjugator : IConjugator
    {
        protected List<string> mOfIntEndsList = new List<string>
        {
            "2",
            "3",
            "4"
        };

        protected char mIntEnd = '1';
        /// <summary>
        /// Checked before mIntEnd, so that 11 and 111 are not treated as ending in 1.
        /// </summary>
        protected string mIntsEnd = "11";

        public abstract string GetConjugation(int count, string ofInt, string Int, string ofInts);
    }
}
