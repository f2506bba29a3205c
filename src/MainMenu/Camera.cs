/*
 * Maps the camera preference to and from an option id.
 */
namespace MainMenu
{
    public class Camera : Option
    {
        protected override int CurrentId => (int) Preference.camera;

        protected override void OnChange(int id) => Preference.Save((Preference.Camera) id);
    }
}
