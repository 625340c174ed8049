/*
 * Reports version and build number, and opens or checks named resources as streams.
 */
using System.IO;

namespace Loyalty.Mobile.Services.Abstract
{
    public interface IBuildInfoService
    {
        string GetVersion();

        int GetBuild();

        Stream GetResourceStream(string resourceName);

        bool IsResourceExist(string resourceName);
    }
}
