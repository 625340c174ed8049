using System.Runtime.Serialization;

namespace Loyalty.Mobile.Services.DTOs
{
    /// <summary>
    /// Next step of a card binding; null from the server means the card is already bound.
    /// </summary>
    [DataContract]
    public class CardVerificationDTO
    {
        [DataMember]
        public ActionType ActionType { get; set; }

        [DataMember]
        public string Description { get; set; }
    }
}
