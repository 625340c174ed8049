namespace Loyalty.Mobile.Services.DTOs
{
    /// <summary>
    /// Named store property, such as the opening hours mode.
    /// </summary>
    public class StoreBasePropertyDTO
    {
        public virtual string Name { get; set; }

        public virtual string Value { get; set; }
    }
}
