/*
 * Holds an image path and its loaded source, showing an updating state while no source is set.
 */
using Loyalty.Mobile.ViewModels.Abstract;
using Xamarin.Forms;

namespace Loyalty.Mobile.ViewModels
{
    public class AttachedImageViewModel : BindableBaseViewModel
    {
        private ImageSource _source;

        public string Path { get; set; }
        public ImageSource Source
        {
            get => _source;
            set
            {
                SetProperty(ref _source, value);

                // Any null assignment puts the item back into the updating state, and a non-null
                // one ends it.
                IsUpdating = value is null;
            }
        }

        private bool _isUpdating;
        public bool IsUpdating
        {
            get => _isUpdating;
            set
            {
                SetProperty(ref _isUpdating, value);
            }
        }

        public AttachedImageViewModel()
        {
            // Starts as updating, because Source is null until an image is assigned.
            IsUpdating = true;
        }

    }
}
