/*
 * Option storing a quality id in a byte cell, with a default of 2. Set maps the stored id to a
 * Unity quality level and applies the screen-resolution factor. SetCameraFarClipPlane shortens a
 * camera's far plane at the two lowest settings.
 */
using UnityEngine;

namespace MainMenu
{
    public class Quality : Option
    {
        private const int defaultVaule = 2;

        protected override int CurrentId => Storage.Get(ByteCell.QualitySettings, defaultVaule);

        private static int Value => Storage.Get(ByteCell.QualitySettings, defaultVaule);

        protected override void OnChange(int id)
        {
            Storage.Set(ByteCell.QualitySettings, id);
            // Storing the id alone changes nothing on screen, so Set reapplies it immediately.
            Set();
        }

        public static void Set()
        {
            int id = Value;
            // Truncation spaces the ids across the quality levels: 0 gives 1, 1 gives 1 + 2 = 3,
            // and 2 gives 1 + 5 = 6.
            id = 1 + (int)(2.5f * id);
            QualitySettings.SetQualityLevel(id);
            QualitySettings.resolutionScalingFixedDPIFactor = ScreenResolution.Factor;
        }

        public static void SetCameraFarClipPlane(UnityEngine.Camera camera)
        {
            int qualitySettings = Value;

            // Id 0 gives 80 and id 1 gives 100; at 2 or above, the camera keeps its own far plane.
            if (qualitySettings < 2)
                camera.farClipPlane = 80 + 20 * qualitySettings;
        }
    }
}
