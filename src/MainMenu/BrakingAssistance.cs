/*
 * Option whose selected id is the stored braking-assistance preference, cast back to that enum and
 * saved when changed.
 */
namespace MainMenu
{
    public class BrakingAssistance : Option
    {
        protected override int CurrentId => (int)Preference.brakingAssistance;

        protected override void OnChange(int id) => Preference.Save((Preference.BrakingAssistance)id);
    }
}
