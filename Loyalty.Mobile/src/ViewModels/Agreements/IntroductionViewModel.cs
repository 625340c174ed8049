/*
 * A view model with no members of its own beyond a parameterless constructor on
 * BindableBaseViewModel.
 */
using System.Runtime.CompilerServices;
using Loyalty.Mobile.ViewModels.Abstract;
using Loyalty.Mobile.Views.Infrastructure;

namespace Loyalty.Mobile.ViewModels.Agreements
{
    public class IntroductionViewModel: BindableBaseViewModel
    {
        public IntroductionViewModel()
        {
        }
    }
}
