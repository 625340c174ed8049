/*
 * Data for one fetched code: its format, code text, seconds remaining and error-correction level,
 * as used for display.
 */
using Loyalty.Mobile.Enums;

namespace Loyalty.Mobile.ViewModels
{
    public class OneTimeCodeInfoViewModel
    {
        public CodeFormat CodeType { get; set; }
        public string Code { get; set; }
        public int CountDown { get; set; }
        public string ErrorCorrectionLevel { get; set; }

        public OneTimeCodeInfoViewModel()
        {

        }
    }
}
