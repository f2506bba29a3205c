/*
 * Main garage window. In free ride it uses a CarChooser to browse every car and shows a select
 * button; otherwise it fixes the car set for the map and uses a SkinChooser for that car's skins.
 * Opening builds the first car, every car it creates refreshes the stats panel, and every color
 * change reported for an Available car is saved. Selecting a car or accepting a skin writes back
 * to Info and completes the menu action.
 */
using UnityEngine;
using UnityEngine.UI;

namespace MainMenu.GarageWindow
{
    public class Garage : GarageWindow
    {
        public GameObject platformPrefab;
        public Stock stock;
        private SkinSelection skinSelection;
        private ChooserController chooserController;

        [Header("Free Ride")]        
        public GameObject selectButton;
        [Header("Skin Selection")]
        public GameObject skinSelectionWindow;
        [Header("Stats")]
        public Text maxSpeedText;
        public Text accelerationText;
        public Text motorText;
        public Text drivetrainText;
        public Text nameText;

        private bool IsCarChooser => chooserController is CarChooser;

        protected override void OnOpen()
        {
            if(Info.freeRide) {
                chooserController = new CarChooser(this);
                selectButton.SetActive(true);
            } else {
                button.text.text = "Select";
                // Has to run before the SkinChooser is built, so that Info.carInfo holds the map's
                // car.
                Info.SetSelectedMapCarInfo();
                chooserController = new SkinChooser(this, Info.carInfo.Id);
            }
            chooserController.CreateCar();
        }

        protected override void OnClose()
        {
            chooserController.End();
        }

        public void Change(bool next)
        {
            chooserController.Change(next);
        }

        public void SelectCar()
        {
            Info.carInfo = chooserController.car.carInfo;
            Menu.CompleteAction(this);
        }

        public override Stock Stock { get => stock; }

        public override void OnCreateCar()
        {
            SetStats();
        }

        public override void OnSetCarColor()
        {
            chooserController.SaveCarColor();
        }

        public void ShowSkinSelectionWindow()
        {
            if(Info.freeRide) {
                Menu.CreateWindow(skinSelectionWindow);
                skinSelection = Menu.GetLastWindow<SkinSelection>();
                skinSelection.Set(chooserController);
            } else {
                // The cast relies on Info.freeRide matching its value in OnOpen, which built a
                // SkinChooser in this branch.
                var skinChooser = (SkinChooser)chooserController;
                // A true result completes the action, while false leaves the window open.
                if(skinChooser.SetSkin()) {
                    Menu.CompleteAction(this);
                }
            }
        }

        private void SetStats()
        {
            var carInfo = chooserController.car.carInfo;
            nameText.text = carInfo.name;
            maxSpeedText.text = Region.GetMeasure(carInfo.maxSpeed);
            // Rounds to one decimal: a value of 4.37 after DivideValue is shown as "4.4 s".
            accelerationText.text = (Mathf.Round(Region.DivideValue(carInfo.acceleration) * 10) / 10f) + " s";
            // Motor.Type.None is shown as N/A instead of its enum name.
            var motor = (carInfo.motor == Motor.Type.None) ? "N/A" : carInfo.motor.ToString();
            motorText.text = motor;
            // Example: _4WD is shown as 4WD, and the other drivetrain names stay unchanged.
            drivetrainText.text = carInfo.drivetrain.ToString().Replace("_", "");
        }
    }
}
