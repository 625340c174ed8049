/*
 * Plain pair of a byte index and a caption for one feedback reason; FeedbackViewModel sends Index
 * as the feedback's ReasonType.
 */
namespace Loyalty.Mobile.ViewModels
{
    public class FeedbackReasonViewModel
    {
        public byte Index { get; set; }

        public string Caption { get; set; }
    }
}
