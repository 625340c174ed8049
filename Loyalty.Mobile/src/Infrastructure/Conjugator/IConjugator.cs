/*
 * Picks a word form for count from the three forms passed in.
 */
namespace Loyalty.Mobile.Infrastructure.Conjugator
{
	public interface IConjugator
	{
		string GetConjugation(int count, string ofInt, string Int, string ofInts);
	}
}
