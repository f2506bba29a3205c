/*
 * Saves the chosen measure unit preference and then reapplies it through Region.SetMeasure.
 */
using Common;

namespace MainMenu
{
    public class MeasureUnit : Option
    {
        protected override int CurrentId => (int) Preference.measureUnit;

        protected override void OnChange(int id)
        {
            Preference.Save((Preference.MeasureUnit) id);
            Region.SetMeasure();
        }
    }
}
