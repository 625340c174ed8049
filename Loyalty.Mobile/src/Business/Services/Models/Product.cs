/*
 * Plain data holder for one product: pricing, weight, stock quantity, display text and picture,
 * with the order-cost cap and attributes link allowed to be null.
 */
namespace Business.Services.Models
{
    public class Product
    {
        public decimal Weight { get; set; }
        public decimal Cost { get; set; }
        public decimal? MaxOrderCost { get; set; }
        public int Quantity { get; set; }
        public string Picture { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public int? ProductAttributesId { get; set; }
    }
}
