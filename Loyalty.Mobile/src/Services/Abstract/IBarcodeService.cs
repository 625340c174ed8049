/*
 * Turns text into a barcode image stream of a requested size, reporting its CodeFormat and whether
 * the result is square.
 */
using System.IO;
using Loyalty.Mobile.Enums;

namespace Loyalty.Mobile.Services.Abstract
{
    public interface IBarcodeService
    {
        CodeFormat CodeFormat { get; }

        bool IsResultSquare { get; }

        Stream GetBarcodeStream(string convertedText, string errorCorrectionLevel, int widthRequested, int heightRequested);
    }
}
