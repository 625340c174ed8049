/*
 * Two server flags read under wire names taken from Constants, so the JSON keys can differ from
 * the property names.
 */
using System.Runtime.Serialization;

namespace Loyalty.Mobile.Services.DTOs
{
    /// <summary>
    /// Which card binding flows the server offers.
    /// </summary>
    [DataContract]
    public class CardActivityDTO
    {
        [DataMember(Name = Constants.cVirtualCardBindingActivityEnabled)]
        public bool VirtualCardBindingActivityEnabled { get; set; }

        [DataMember(Name = Constants.cPhysicalCardBindingActivityEnabled)]
        public bool PhysicalCardBindingActivityEnabled { get; set; }
    }
}
