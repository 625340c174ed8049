namespace Loyalty.Mobile.ViewModels.Abstract
{
    /// <summary>
    /// Keeps the token of the mobile proxy server.
    /// </summary>
    public interface IMironorCredentialsProvider : ITokenProvider
    {
    }
}
