/*
 * Menu-level control contract with a single Update method, separate from the driving IControl.
 */
namespace MainMenu
{
    public interface IControl
    {
        void Update();
    }
}
