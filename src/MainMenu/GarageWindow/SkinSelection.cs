/*
 * Skin picker opened over the free-ride garage. Set builds a SkinChooser that shares the garage
 * chooser's platform and swatches, then centers the swatch row in this window. Accepting a skin
 * hands its Car to the garage chooser. Closing rebuilds the garage car when the Car differs, then
 * moves the swatches back to the left layout.
 */
using UnityEngine;

namespace MainMenu.GarageWindow
{
    public class SkinSelection : GarageWindow
    {
        [Header("Skin Selection")]
        public Transform transform;
        private SkinChooser skinChooser;
        private ChooserController other;

        protected override void OnClose()
        {   
            // This compares references: after a cancel the cars differ, because ShallowCopy made a
            // new object, so the garage car is rebuilt.
            if(other.car != skinChooser.car) {
                other.CreateCar();
            }
            // Swatch clicks go back to the garage chooser.
            skinChooser.PutOnLeftSide(skinChooser.ColorHolderParent, other);
        }

        public void Change(bool next)
        {
            skinChooser.Change(next);
        }

        public void Set(ChooserController chooserController)
        {
            other = chooserController;
            skinChooser = new SkinChooser(this, chooserController);
            skinChooser.PutInCenter(transform, skinChooser);
        }

        public void SetSkin()
        {
            if(skinChooser.SetSkin()) {
                other.car = skinChooser.car;
                Quit();
            }
        }

        public override Stock Stock => null;

        public override void OnCreateCar()
        {
        }

        public override void OnSetCarColor()
        {
        }
    }
}
