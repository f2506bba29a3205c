/*
 * Option storing a resolution id. A change reruns Quality.Set, which is where Factor is applied as
 * the fixed DPI scaling factor. Factor maps ids 1, 2 and 3 to 0.3, 0.45 and 0.6, and any other
 * value to full scale.
 */
namespace MainMenu
{
    public class ScreenResolution : Option
    {
        protected override int CurrentId => Storage.Get(ByteCell.ScreenResolution);

        protected override void OnChange(int id)
        {
            Storage.Set(ByteCell.ScreenResolution, id);
            Quality.Set();
        }

        public static float Factor
        {
            get
            {
                switch (Storage.Get(ByteCell.ScreenResolution))
                {
                    case 1: return 0.3f;
                    case 2: return 0.45f;
                    case 3: return 0.6f;
                    default: return 1;
                }
            }
        }
    }
}
