/*
 * Forwards each IMediaPicker member unchanged to the static Xamarin.Essentials MediaPicker, so
 * view models can depend on the interface instead of the static API.
 */
using Loyalty.Mobile.ViewModels.Abstract;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace Loyalty.Mobile.ViewModels.Wrapper
{
    public class MediaPickerWrapper : IMediaPicker
    {
        public bool IsCaptureSupported
        {
            get
            {
                return MediaPicker.IsCaptureSupported;
            }
        }

        /// <summary>
        /// Options default to null and are passed through as given. The FileResult task is returned
        /// exactly as MediaPicker produces it.
        /// </summary>
        public Task<FileResult> CapturePhotoAsync(MediaPickerOptions options = null)
        {
            return MediaPicker.CapturePhotoAsync(options);
        }

        public Task<FileResult> CaptureVideoAsync(MediaPickerOptions options = null)
        {
            return MediaPicker.CaptureVideoAsync(options);
        }

        public Task<FileResult> PickPhotoAsync(MediaPickerOptions options = null)
        {
            return MediaPicker.PickPhotoAsync(options);
        }

        public Task<FileResult> PickVideoAsync(MediaPickerOptions options = null)
        {
            return MediaPicker.PickVideoAsync(options);
        }
    }
}
