/*
 * Base for garage windows: subclasses supply the prefab stock and react to car creation and color
 * changes, and every one of them is destroyable.
 */
namespace MainMenu.GarageWindow
{
    public abstract class GarageWindow : Window
    {
        public Button button;

        public abstract Stock Stock { get; }
        public abstract void OnCreateCar();
        public abstract void OnSetCarColor();

        public override bool Destroyable
        {
            get { return true; }
        }

        public MainMenu MainMenu
        {
            get { return Menu; }
        }
    }
}
