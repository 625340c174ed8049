using System.Runtime.Serialization;

namespace Loyalty.Mobile.Services.DTOs
{
    /// <summary>
    /// Profile field value sent to the server; Value keeps the type its field type needs.
    /// </summary>
    [DataContract]
    public class UploadingPropertyDTO
    {
        [DataMember]
        public string Id { get; set; }

        [DataMember]
        public object Value { get; set; }
    }
}
