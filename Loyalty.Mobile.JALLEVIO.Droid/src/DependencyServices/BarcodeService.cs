/*
 * Renders barcode images for shared code. A subclass picks the symbology and whether the image is
 * square, and GetBarcodeStream draws the text with ZXing at the requested dp size scaled by screen
 * density, then returns it as a PNG stream. The error correction level passes through AdoptLevel,
 * which subclasses can override to turn the string into the value the encoder hint expects.
 */
using System.IO;
using Android.Content.Res;
using Android.Graphics;
using Android.Util;
using Loyalty.Mobile.Enums;
using Loyalty.Mobile.Services.Abstract;
using System;

namespace Loyalty.Mobile.JALLEVIO.Droid.DependencyServices
{
    public abstract class BarcodeService : IBarcodeService
    {
        private double _ratio;

        #region -- IBarcodeService implementation --

        public CodeFormat CodeFormat { get; protected set; }

        public bool IsResultSquare { get; protected set; }

        public BarcodeService()
        {
            DisplayMetrics displayMetrics = Android.Content.Res.Resources.System.DisplayMetrics;
            _ratio = displayMetrics.Density;
        }

        public virtual Stream GetBarcodeStream(string convertedText, string errorCorrectionLevel, int widthRequested, int heightRequested)
        {
            Bitmap bitmap = GetBitmap(convertedText, AdoptLevel(errorCorrectionLevel), widthRequested, heightRequested);

            MemoryStream stream = new MemoryStream();

            bitmap.Compress(Bitmap.CompressFormat.Png, 100, stream);

            // Rewinds the stream so the caller reads the PNG from the start; the caller owns the
            // stream and must dispose it.
            stream.Position = 0;

            return stream;
        }

        #endregion

        private Bitmap GetBitmap(string convertedText, object errorCorrectionLevel, int widthRequested, int heightRequested)
        {
            // Formats are mapped by name, so CodeFormat needs a ZXing.BarcodeFormat member with
            // the same name or Enum.Parse throws.
            ZXing.BarcodeFormat mapFormat = (ZXing.BarcodeFormat)Enum.Parse(typeof(ZXing.BarcodeFormat), CodeFormat.ToString());

            // Requested sizes are converted from dp to pixels; for example, 200 dp at density
            // 2.625 becomes 525 px.
            ZXing.Mobile.BarcodeWriter writer = new ZXing.Mobile.BarcodeWriter
            {
                Format = mapFormat,
                Options = new ZXing.Common.EncodingOptions
                {
                    Width = (int)Math.Round(widthRequested * _ratio),
                    Height = (int)Math.Round(heightRequested * _ratio),
                    Margin = 10
                },
                Renderer = new ZXing.Mobile.BitmapRenderer()
            };

            writer.Options.Hints.Add(ZXing.EncodeHintType.ERROR_CORRECTION, errorCorrectionLevel);

            return writer.Write(convertedText);
        }

        #region -- Public helpers --

        // NOTE: in case of barcode generation  
        protected virtual object AdoptLevel(string level)
        {
            return level;
        }

        #endregion
    }
}
