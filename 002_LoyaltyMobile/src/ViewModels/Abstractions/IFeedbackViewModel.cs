using System.Collections.ObjectModel;
using System.Windows.Input;

namespace Loyalty.Mobile.ViewModels.Abstractions
{
    /// <summary>
    /// A feedback page: a reason and photos attached from the camera or the gallery.
    /// </summary>
    public interface IFeedbackViewModel
    {
        ICommand CapturePhotoCommand { get; }
        ICommand PickPhotoCommand { get; }
        ICommand SetReasonCommand { get; }
        ObservableCollection<AttachedImageViewModel> Attachments { get; }
        bool IsCameraSupported { get; }
    }
}
