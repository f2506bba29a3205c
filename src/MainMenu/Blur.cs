/*
 * Maps the blur preference to and from an option id.
 */
namespace MainMenu
{
    public class Blur : Option
    {
        protected override int CurrentId => (int)Preference.blur;

        protected override void OnChange(int id) => Preference.Save((Preference.Blur)id);
    }
}
