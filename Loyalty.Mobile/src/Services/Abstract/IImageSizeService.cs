/*
 * Returns a new image stream either scaled to a requested height or limited to a maximum byte
 * count.
 */
using System.IO;
using System.Threading.Tasks;

namespace Loyalty.Mobile.Services.Abstract
{
    public interface IImageSizeService
    {
        Task<Stream> GetScaledImageAsync(Stream originalImageStream, int requestedHeight);

        Task<Stream> GetByteLengthRestrictedImageAsync(Stream originalImageStream, long maxByteCount);
    }
}
