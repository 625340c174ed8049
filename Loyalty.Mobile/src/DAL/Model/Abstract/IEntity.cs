/*
 * Lets repository code treat every stored model by its nullable Id.
 */
namespace Loyalty.Mobile.DAL.Model.Abstract
{
    public interface IEntity
    {
        long? Id { get; set; }
    }
}
