using System.Runtime.Serialization;

namespace Loyalty.Mobile.Services.DTOs
{
    /// <summary>
    /// Answer to an accepted password code: the token for the password change and the password rules.
    /// </summary>
    [DataContract]
    public class PasswordDescriptionDto
    {
        [DataMember]
        public string AuthorizationToken { get; set; }

        [DataMember]
        public string Pattern { get; set; }

        [DataMember]
        public string Description { get; set; }
    }
}
