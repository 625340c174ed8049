/*
 * Adds an integer OrderNumber to IEntity for models kept in an order, such as CardModel.
 */
namespace Loyalty.Mobile.DAL.Model.Abstract
{
    public interface IOrderedEntity : IEntity
    {
        int OrderNumber { get; set; }
    }
}
