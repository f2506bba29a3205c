/*
 * Keeps the row of color swatches for the shown skin, reusing the existing swatch objects and
 * cloning the template for any extra ones. Begin must run first: it stores the chooser and takes
 * swatch 0 as the template, so availableColors needs at least one entry at that point. Clicks on a
 * swatch reach the current chooser through ColorCar, and SetOwner can swap that chooser when the
 * row moves into another window's layout.
 */
using MyUtils;
using UnityEngine;
using UnityEngine.UI;

namespace MainMenu.GarageWindow
{
    public class CarColorHolder : MonoBehaviour
    {
        public CarColor[] availableColors;

        public RectTransform colorsContainer;
        [HideInInspector]
        public Transform colorsContainerParent;
        private GameObject colorTemplate;
        private ChooserController chooserController;

        public void Begin(ChooserController chooserController)
        {
            this.chooserController = chooserController;
            // The template is whichever object sits at swatch 0 when Begin runs.
            colorTemplate = availableColors[0].gameObject;
            colorsContainerParent = colorsContainer.parent;
        }

        public void ColorCar(CarColor carColor)
        {
            chooserController.SetCarColor(carColor);
        }

        private CarColor CreateColor()
        {
            return Instantiate(colorTemplate, colorsContainer).GetComponent<CarColor>();
        }

        public void CreateColors(ChooserController.Car car, int level)
        {
            var oldColors = availableColors;
            var configuration = car.skin.colorVariants;
            var newColorCount = configuration.Length;
            var oldColorCount = oldColors.Length;
            availableColors = new CarColor[newColorCount];

            // Example: with 3 old and 5 new swatches, indices 0-2 are reused and 3-4 are cloned;
            // with 5 old and 2 new, 0-1 are reused and 2-4 are destroyed after recoloring.
            var minCount = MathUtils.Min(newColorCount, oldColorCount);

            for(int i = oldColorCount; i < newColorCount; ++i) {
                availableColors[i] = CreateColor();
            }
            for(int i = 0; i < minCount; ++i) {
                availableColors[i] = oldColors[i];
            }
            for(int i = 0; i < newColorCount; ++i) {
                // A swatch is unlocked when the skin index is past unlockableSkins, or when the
                // skin reports that variant as unlocked at the given level.
                availableColors[i].SetColor(configuration[i], car.skinId > Engine.Progress.unlockableSkins || car.skin.IsColorVariantUnlocked(level, i));
            }
            for(int i = newColorCount; i < oldColorCount; ++i) {
                Destroy(oldColors[i].gameObject);
            }
            InputUI.EventController.UpdatePage();
        }

        public void SetOwner(Transform owner, int width, ChooserController chooserController)
        {
            this.chooserController = chooserController;
            colorsContainer.SetParent(owner);
            // Keeps the vertical offset but sets x to 0 inside the new parent; the height is fixed
            // at 128.
            colorsContainer.localPosition = new Vector3(0, colorsContainer.localPosition.y);
            colorsContainer.sizeDelta = new Vector2(width, 128);
        }
    }
}
