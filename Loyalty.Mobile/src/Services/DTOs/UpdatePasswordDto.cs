/*
 * Password change request: the new password under a Constants name and the authorization token
 * under authorizationToken.
 */
using System.Runtime.Serialization;

namespace Loyalty.Mobile.Services.DTOs
{
    [DataContract]
    public class UpdatePasswordDto
    {
        [DataMember(Name = Constants.cUpdatePasswordRequestPasswordParameterName)]
        public string Password { get; set; }

        [DataMember(Name = "authorizationToken")]
        public string AuthorizationToken { get; set; }
    }
}
