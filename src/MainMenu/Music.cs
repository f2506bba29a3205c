/*
 * Music option window: the current choice is read from Preference.music, and a change saves that
 * choice and then switches music on or off.
 */
namespace MainMenu
{
    public class Music : Option
    {
        protected override int CurrentId
        {
            get { return (int)Preference.music; }
        }

        protected override void OnChange(int id)
        {
            Preference.Save((Preference.Music)id);
            EnableMusic();
        }

        public static void EnableMusic()
        {
            Library.sound.EnableMusic(IntUtils.ToBool((int)Preference.music));
        }
    }
}
