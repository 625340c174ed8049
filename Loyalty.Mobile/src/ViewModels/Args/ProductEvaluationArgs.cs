/*
 * Carries one product rating from a cheque with reason index and comment; the byte fields allow
 * values 0 to 255, and UploadResultTaskSource lets a handler complete the sender's awaited task.
 */
using System;
using System.Threading.Tasks;

namespace Loyalty.Mobile.ViewModels.Args
{
    public class ProductEvaluationArgs : EventArgs
    {
        public long ChequeId { get; set; }

        public long ProductId { get; set; }

        public byte Evaluation { get; set; }

        public byte ReasonIndex { get; set; }

        public string Comment { get; set; }

        public TaskCompletionSource<bool> UploadResultTaskSource { get; set; }
    }
}
