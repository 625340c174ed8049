/*
 * Rescales and recompresses images into JPEG memory streams. GetScaledImageAsync fits an image to
 * a requested height given in density-independent units and keeps its aspect ratio.
 * GetByteLengthRestrictedImageAsync returns the input unchanged if it is small enough. Otherwise
 * it re-encodes the image and keeps shrinking it until the encoded length fits. Every stream it
 * returns is rewound to position 0, so callers read from the start.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Android.Content.Res;
using Android.Graphics;
using Loyalty.Mobile.Services.Abstract;

namespace Loyalty.Mobile.DalriVel.Droid.DependencyServices
{
    public class ImageSizeService : IImageSizeService
    {
        public async Task<Stream> GetScaledImageAsync(Stream originalImageStream, int requestedHeight)
        {
            // Decoding reads the stream from its current position.
            var resizedBitmap = await BitmapFactory.DecodeStreamAsync(originalImageStream);

            var height = (int)resizedBitmap.GetBitmapInfo()
                                           .Height;
            var width = (int)resizedBitmap.GetBitmapInfo()
                                          .Width;

            // Класс Android.Content.Resources.DisplayMetrics содержит следующие св-ва:
            //
            // density – density scaling factor (0.75 - QVGA, 1.0 - HVGA, 1.5 - WVGA, 4.0 - 4K so on...)
            // scaledDensity - As per your device's setting (font size)
            // widthPixels - Exact Width of your device
            // heightPixels - Exact height of your device
            // xdpi - the exact physical pixels per inch on the screen display.
            // ydpi - the exact physical pixels per inch on the screen display.
            var deviceDensity = Resources.System.DisplayMetrics.Density;

            // Вычисляем масштаб по высоте, с учетом параметра плотности пикселей устройства (double)
            double resizedImageHeight = requestedHeight * deviceDensity;
            // Example: requestedHeight 100 at density 2.0 gives 200 pixels. For a 600x800 image
            // the scale is 0.25, so the width becomes 150. A scale above 1 enlarges the image.
            double heightScale = resizedImageHeight / height;

            // Вычисляем ширину с учетом масштаба по высоте
            var width2 = (int)(width * heightScale);

            // Меняем размер изображения
            resizedBitmap = Bitmap.CreateScaledBitmap(resizedBitmap, width2, (int)resizedImageHeight, false);

            var memoryStream = new MemoryStream();
            // The image is encoded at JPEG quality 75, and the stream is rewound so the caller
            // reads the image from its first byte.
            resizedBitmap.Compress(Bitmap.CompressFormat.Jpeg, 75, memoryStream);
            memoryStream.Position = 0L;

            return memoryStream;
        }

        /// <summary>
        /// Returns either the original stream, rewound, or a new JPEG memory stream whose length is
        /// at most maxByteCount. Setting Position requires the original stream to be seekable.
        /// </summary>
        public async Task<Stream> GetByteLengthRestrictedImageAsync(Stream originalImageStream, long maxByteCount)
        {
            using (var originalMemoryStream = new MemoryStream())
            {
                await originalImageStream.CopyToAsync(originalMemoryStream)
                                         .ConfigureAwait(false);
                // The original is rewound so it can be handed back and read from the start if no
                // change is needed.
                originalImageStream.Position = 0L;

                long byteCount = originalMemoryStream.Length;
                if (byteCount <= maxByteCount)
                {
                    return originalImageStream;
                }

                originalMemoryStream.Position = 0L;
                var resizedBitmap = await BitmapFactory.DecodeStreamAsync(originalMemoryStream);
                // The first attempt keeps the full dimensions and only re-encodes at quality 75.
                var compressedScaledStream = await GetCompressedBitmapStream(resizedBitmap)
                                                 .ConfigureAwait(false);
                byteCount = compressedScaledStream.ToArray().Length;

                if (byteCount <= maxByteCount)
                {
                    compressedScaledStream.Position = 0L;
                    return compressedScaledStream;
                }
                else
                {
                    // Null tells the first loop pass that no earlier loop result needs disposing.
                    compressedScaledStream = null;
                }

                // Начинаем уменьшать размер пропорционально, пока не достигнем целевого размера
                while (byteCount > maxByteCount)
                {
                    if (compressedScaledStream != null)
                    {
                        await compressedScaledStream.FlushAsync()
                                                    .ConfigureAwait(false);
                        compressedScaledStream.Dispose();
                    }

                    var height = (int)resizedBitmap.GetBitmapInfo().Height;
                    var width = (int)resizedBitmap.GetBitmapInfo().Width;

                    // The square root spreads the byte ratio over both sides, so the area shrinks
                    // by that ratio. Example: a limit of 250000 against 1000000 bytes gives 0.5,
                    // so 2000x1000 becomes 1000x500.
                    var scale = Math.Sqrt((double)maxByteCount / byteCount);
                    resizedBitmap = Bitmap.CreateScaledBitmap(resizedBitmap, (int)(width * scale), (int)(height * scale), false);

                    // Loop passes encode at quality 100, so only the dimensions shrink. Each pass
                    // scales the previous, already reduced bitmap.
                    compressedScaledStream = await GetCompressedBitmapStream(resizedBitmap, 100)
                                                 .ConfigureAwait(false);
                    byteCount = compressedScaledStream.ToArray().Length;
                    compressedScaledStream.Position = 0L;
                }

                return compressedScaledStream;
            }
        }

        /// <summary>
        /// The quality defaults to 75. The returned stream is positioned at 0.
        /// </summary>
        internal static async Task<MemoryStream> GetCompressedBitmapStream(Bitmap bitmap, int quality = 75)
        {
            var memoryStream = new MemoryStream();
            await bitmap.CompressAsync(Bitmap.CompressFormat.Jpeg, quality, memoryStream);
            memoryStream.Position = 0;

            return memoryStream;
        }
    }
}
