/*
 * Option holding the FPS-limit preference as a boolean converted to and from the option id. The
 * static Set applies Preference.FPSLimit as Unity's target frame rate, and Set30 forces 30.
 */
using UnityEngine;

namespace MainMenu
{
    public class FPSLimit : Option
    {
        protected override int CurrentId => BoolUtils.ToInt(Preference.fpsLimit);

        protected override void OnChange(int id) => Preference.SaveFPSLimit(IntUtils.ToBool(id));

        public static void Set() => Application.targetFrameRate = Preference.FPSLimit;

        public static void Set30() => Application.targetFrameRate = 30;
    }
}
