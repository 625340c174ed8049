/*
 * Mirrors Xamarin.Essentials media picking: capture or pick a photo or video, each with optional
 * options that default to null, plus a capture-support flag.
 */
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace Loyalty.Mobile.ViewModels.Abstract
{
    public interface IMediaPicker
    {
        bool IsCaptureSupported { get;  }

        Task<FileResult> CapturePhotoAsync(MediaPickerOptions options = null);
        Task<FileResult> CaptureVideoAsync(MediaPickerOptions options = null);
        Task<FileResult> PickPhotoAsync(MediaPickerOptions options = null);
        Task<FileResult> PickVideoAsync(MediaPickerOptions options = null);
    }
}
