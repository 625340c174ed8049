/*
 * Bindable rating whose Evaluation raises change notifications through SetProperty, while Rating
 * is a plain property that notifies nothing.
 */
using Loyalty.Mobile.ViewModels.Abstract;

namespace Loyalty.Mobile.ViewModels.Buys
{
    public class RatingViewModel : BindableBaseViewModel
    {
        private byte _evaluation;
        public byte Evaluation
        {
            get => _evaluation;
            set => SetProperty(ref _evaluation, value);
        }

        public double? Rating { get; set; }
    }
}
