/*
 * Maps the car ghost preference to and from an option id.
 */
namespace MainMenu
{
    public class CarGhost : Option
    {
        protected override int CurrentId => (int)Preference.carGhost;

        protected override void OnChange(int id) => Preference.Save((Preference.CarGhost)id);
    }
}
