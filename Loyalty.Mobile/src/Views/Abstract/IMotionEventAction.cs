/*
 * Receives touch down, move with x and y coordinates, and up.
 */
namespace Loyalty.Mobile.Views.Abstract
{
    public interface IMotionEventAction
    { 
        void OnDown();
        void OnMove(double x, double y);
        void OnUp();
    }
}
