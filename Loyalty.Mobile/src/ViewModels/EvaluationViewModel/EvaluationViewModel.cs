/*
 * Pairs one evaluation number, fixed at construction, with an IsSelected flag whose writes go
 * through the base class's SetProperty.
 */
using Loyalty.Mobile.ViewModels.Abstract;

namespace Loyalty.Mobile.ViewModels.EvaluationViewModel
{
    public class EvaluationViewModel : BindableBaseViewModel
    {
        /// <summary>
        /// Only the constructor assigns this, so the number stays the same afterwards.
        /// </summary>
        public int Evaluation { get; private set; }
        private bool _isSelected;
        public bool IsSelected
        {
            get => _isSelected;
            set => SetProperty(ref _isSelected, value);
        }
        public EvaluationViewModel(int evaluation)
        {
            Evaluation = evaluation;
        }
    }
}
