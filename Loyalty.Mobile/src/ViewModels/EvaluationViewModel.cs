/*
 * Holds one fixed evaluation value with a bindable selection flag, so a list can show which value
 * is chosen.
 */
using Loyalty.Mobile.ViewModels.Abstract;

namespace Loyalty.Mobile.ViewModels
{
    public class EvaluationViewModel : BindableBaseViewModel
    {
        public int Evaluation { get; private set; }

        private bool _isSelected;

        public bool IsSelected { get => _isSelected; set => SetProperty(ref _isSelected, value); }

        public EvaluationViewModel(int evaluation)
        {
            Evaluation = evaluation;
        }
    }
}
