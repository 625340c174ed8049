/*
 * Shrinks images with Android bitmaps and re-encodes them as JPEG streams rewound to position
 * zero. GetScaledImageAsync fits a requested height given in density-independent units and keeps
 * the aspect ratio. GetByteLengthRestrictedImageAsync shrinks an image until its JPEG bytes fit a
 * limit, using CompressScaledAsync for each encoding attempt.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Android.Graphics;
using Android.Content;
using Loyalty.Mobile.Services.Abstract;
using Android.Content.Res;

[assembly: Xamarin.Forms.Dependency(typeof(Loyalty.Mobile.JALLEVIO.Droid.DependencyServices.ImageSizeService))]
namespace Loyalty.Mobile.JALLEVIO.Droid.DependencyServices
{
    public class ImageSizeService : IImageSizeService
    {
        public async Task<Stream> GetScaledImageAsync(Stream originalImageStream, int requestedHeight)
        {
            var originalBitmap = await BitmapFactory.DecodeStreamAsync(originalImageStream);

            int originalHeight = (int)originalBitmap.GetBitmapInfo().Height;
            int originalWidth = (int)originalBitmap.GetBitmapInfo().Width;
            // Converts the requested height to pixels by screen density. With 100 at density 2.0
            // and a 1200x800 source, the target is 200 px and the ratio 0.25, so the result is
            // 300x200.
            double requestedHeightInPx = requestedHeight * Android.Content.Res.Resources.System.DisplayMetrics.Density;
            double ratio = requestedHeightInPx / originalHeight;
            var scaledBitmap = Bitmap.CreateScaledBitmap(originalBitmap, (int)(originalWidth * ratio), (int)requestedHeightInPx, false);
            var scaledStream = new MemoryStream();

            scaledBitmap.Compress(Bitmap.CompressFormat.Jpeg, Constants.cDefaultJpegCompression, scaledStream);
            scaledStream.Position = 0;

            return scaledStream;
        }

		public async Task<Stream> GetByteLengthRestrictedImageAsync(Stream originalImageStream, long maxByteCount)
		{
            using var originalMemoryStream = new MemoryStream();

			await originalImageStream.CopyToAsync(originalMemoryStream).ConfigureAwait(false);
			// Rewinding lets the untouched input be returned when it already fits, which needs a
			// seekable stream.
			originalImageStream.Position = 0;
			var originalByteCount = originalMemoryStream.Length;
			if (originalByteCount <= maxByteCount)
				return originalImageStream;

			originalMemoryStream.Position = 0;
			var bitmap = await BitmapFactory.DecodeStreamAsync(originalMemoryStream);
			// The first attempt only re-encodes at the default quality, without resizing.
			var compressedScaledStream = await CompressScaledAsync(bitmap, Constants.cDefaultJpegCompression).ConfigureAwait(false);
			var byteCount = compressedScaledStream.ToArray().Length;
            if (byteCount <= maxByteCount)
			{
				compressedScaledStream.Position = 0;
				return compressedScaledStream;
			}

			// Clearing the reference makes the first loop pass skip the dispose step; later passes
			// dispose the previous attempt's stream before replacing it.
			compressedScaledStream = null;
            while (byteCount > maxByteCount)
            {
                if (compressedScaledStream != null)
                {
                    await compressedScaledStream.FlushAsync().ConfigureAwait(false);
                    compressedScaledStream.Dispose();
                }

                var originalWidth = (int)bitmap.GetBitmapInfo().Width;
                var originalHeight = (int)bitmap.GetBitmapInfo().Height;

                // Encoded size grows roughly with pixel area, so each side is scaled by the square
                // root of the excess. 400000 bytes against a 100000 limit gives 0.5, turning
                // 1000x800 into 500x400; the loop repeats until the encoding fits.
                var ratio = Math.Sqrt((double)maxByteCount / byteCount);

                bitmap = Bitmap.CreateScaledBitmap(bitmap,
										  (int)(originalWidth * ratio),
										  (int)(originalHeight * ratio),
										  false);

				// Each resized attempt is encoded at full quality.
				compressedScaledStream = await CompressScaledAsync(bitmap, 100).ConfigureAwait(false);
                byteCount = compressedScaledStream.ToArray().Length;

                compressedScaledStream.Position = 0;
            }

            return compressedScaledStream;
		}

		internal static async Task<MemoryStream> CompressScaledAsync(Bitmap bitmap, int quality)
		{
			var memoryStream = new MemoryStream();

			await bitmap.CompressAsync(Bitmap.CompressFormat.Jpeg, quality, memoryStream);

			memoryStream.Position = 0;
			return memoryStream;
		}
	}
}
