using System.Runtime.Serialization;

namespace Loyalty.Mobile.Services.DTOs
{
    /// <summary>
    /// Usage counters sent to the proxy.
    /// </summary>
    [DataContract]
    public class CountersDTO
    {
    }
}
