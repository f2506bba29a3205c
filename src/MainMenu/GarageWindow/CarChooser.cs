/*
 * Garage chooser that browses cars: Change shifts the car id by a signed step through the stock's
 * AdjustId, then rebuilds the car and its skin.
 */
using MyUtils;

namespace MainMenu.GarageWindow
{
    public class CarChooser : ChooserController
    {
        public CarChooser(GarageWindow window) : base(window)
        {
        }

        public override void Change(bool next)
        {
            car.SetId(Library.stock.cars.AdjustId(car.carId, next.ToSign()));
            CreateCar();
        }
    }
}
