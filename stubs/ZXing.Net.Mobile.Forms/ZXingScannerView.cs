// Stand-in for the ZXing.Net.Mobile.Forms package (not served here): the scanner view the app's
// XAML and code use. The camera is a device part: here a scan comes only through RaiseScanResult.
using Xamarin.Forms;
using ZXing;

namespace ZXing.Net.Mobile.Forms
{
    /// <summary>
    /// Camera preview that decodes barcodes: while IsScanning and IsAnalyzing, each decoded code
    /// raises OnScanResult.
    /// </summary>
    public class ZXingScannerView : View
    {
        public delegate void ScanResultDelegate(Result result);

        public static readonly BindableProperty IsScanningProperty =
            BindableProperty.Create(nameof(IsScanning), typeof(bool), typeof(ZXingScannerView), false);

        public event ScanResultDelegate OnScanResult;

        /// <summary>Whether the camera runs.</summary>
        public bool IsScanning
        {
            get => (bool)GetValue(IsScanningProperty);
            set => SetValue(IsScanningProperty, value);
        }

        /// <summary>Whether decoding runs while the camera does.</summary>
        public bool IsAnalyzing { get; set; } = true;

        /// <summary>
        /// The camera's part: a code in front of it was decoded. Raises OnScanResult when scanning
        /// and analyzing, and returns whether it did.
        /// </summary>
        public bool RaiseScanResult(Result result)
        {
            if (!IsScanning || !IsAnalyzing)
                return false;
            OnScanResult?.Invoke(result);
            return true;
        }
    }
}
