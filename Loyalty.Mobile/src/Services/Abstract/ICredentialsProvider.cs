/*
 * Supplies a single Url string to callers.
 */
namespace Loyalty.Mobile.Services.Abstract
{
    public interface ICredentialsProvider
    {
        string Url { get; }
    }
}
