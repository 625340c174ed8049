namespace Loyalty.Mobile.Views
{
    /// <summary>
    /// A caption and its value, shown in a store's info window on the map.
    /// </summary>
    public class NamedProperty
    {
        public string Name { get; set; }

        public string Value { get; set; }
    }
}
