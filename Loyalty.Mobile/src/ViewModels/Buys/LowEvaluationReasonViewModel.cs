/*
 * Description and index of a low-rating reason, both settable only from inside the class.
 */
using System;
namespace Loyalty.Mobile.ViewModels.Buys
{
    public class LowEvaluationReasonViewModel
    {
        public LowEvaluationReasonViewModel()
        {
        }

        public string Description { get; private set; }
        public byte Index { get; private set; }
    }
}
