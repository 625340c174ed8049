/*
 * Request body that sends the code under the parameter name held in Constants.
 */
using System.Runtime.Serialization;

namespace Loyalty.Mobile.Services.DTOs
{
    [DataContract]
    public class CheckVerificationCodeDto
    {
        [DataMember(Name = Constants.cVerificationCodeParameterName)]
        public string Code { get; set; }
    }
}
