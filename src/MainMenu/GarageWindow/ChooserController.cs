/*
 * Shared logic for choosing a car, its skin and its color in the garage windows. The first
 * constructor builds the shared Data: a platform, a swatch holder, a CarViewer driven by the
 * pointer, the player's level and the purchased skins. The second constructor reuses another
 * chooser's Data and copies its Car, so both choosers draw on one platform and one swatch row.
 * CreateCar spawns the skin model, notifies the window and then applies the saved color; the
 * window hears about color changes only for cars marked Available.
 */
using MyUtils;
using UnityEngine;
using UnityEngine.Rendering;

namespace MainMenu.GarageWindow
{
    public abstract class ChooserController
    {
        /// <summary>
        /// Holds the current selection; SkinSelection hands this reference from one chooser to
        /// another and compares choosers by it.
        /// </summary>
        public Car car;

        public Transform ColorHolderParent
        {
            // The swatch row's original parent, recorded by CarColorHolder.Begin before SetOwner
            // reparents the row.
            get { return data.colorHolder.colorsContainerParent; }
        }
        protected readonly Data data;
        protected readonly GarageWindow window;

        public abstract void Change(bool next);

        public ChooserController(GarageWindow window)
        {
            this.window = window;
            var stock = window.Stock;
            // The level is read only once, here, so swatch unlock checks use the level the player
            // had when this chooser was built.
            data = new Data
            {
                platform = Object.Instantiate(stock.platformPrefab).transform,
                colorHolder = Object.Instantiate(stock.carColorHolderPrefab, stock.carColorHolderParent).GetComponent<CarColorHolder>(),
                carViewer = new CarViewer(),
                level = Exp.Get().level,
                purchasedSkins = new PurchasedSkins()
            };
            // Begin has to run before any CreateColors call, because it provides the chooser and
            // the template swatch.
            data.colorHolder.Begin(this);
            // From here on, pointer drags rotate the shown car; End removes this controller.
            window.MainMenu.SetPointerController(data.carViewer);

            // Starts on car 0, and Car.SetId loads that car's saved skin id.
            car = new Car(0);
        }

        public ChooserController(GarageWindow window, ChooserController other)
        {
            this.window = window;
            // The Data is shared, not copied; only the Car is copied, and shallowly, so both Car
            // objects point to the same CarInfo and Skin.
            data = other.data;
            car = other.car.ShallowCopy;
        }

        public void End()
        {
            // Destroying the platform also removes the spawned skin model, because it is parented
            // to the platform.
            Object.Destroy(data.platform.gameObject);
            window.MainMenu.RemovePointerController();
        }

        public void CreateCar()
        {
            // Order matters: the skin and its swatches must exist before the window reads the
            // stats and before the saved color is painted onto the skin.
            CreateSkin(car.skinId);
            window.OnCreateCar();
            LoadCarColor();
        }

        public void CreateSkin(int skinId)
        {
            car.SetSkinId(skinId);
            var skin = Object.Instantiate(car.skin.model.gameObject, data.platform);
            skin.GetComponentInChildren<Renderer>().shadowCastingMode = ShadowCastingMode.Off;
            // Example: a multiplier of 2 halves the model's scale, while 1 leaves it unchanged.
            if(car.carInfo.cameraDistanceMultiplier != 1f) {
                skin.transform.localScale *= 1f / car.carInfo.cameraDistanceMultiplier;
            }
            // SetCar destroys the model shown before, so only one skin stays on the platform.
            data.carViewer.SetCar(skin);
            data.colorHolder.CreateColors(car, data.level);
        }

        public int GetCarColor()
        {
            return Preference.GetCarColor(car.carName);
        }

        public void LoadCarColor()
        {
            SetCarColor(GetCarColor());
        }

        public void SetCarColor(int id)
        {
            // The id is a swatch sibling index, so it must fit the skin's color variants.
            car.skin.Paint(id);
            car.colorId = id;
        }

        public void SetCarColor(CarColor carColor)
        {
            if(carColor.locked) {
                return;
            }
            var id = carColor.GetId();
            SetCarColor(id);
            // Only Available cars notify the window, and Garage saves the color on that notice; a
            // new Car defaults to Available, the first enum member.
            if(car.availability == Availability.Available) {
                window.OnSetCarColor();
            }
        }

        public void SetDefaultCarColor()
        {
            // Swatch 0 serves as the default color.
            SetCarColor(0);
            if(car.availability == Availability.Available) {
                window.OnSetCarColor();
            }
        }

        public void SaveCarColor()
        {
            Preference.SetCarColor(car.carName, car.colorId);
        }

        public void PutInCenter(Transform parent, ChooserController chooserController)
        {
            // The centered layout uses width 1920 with the platform at x 0, and the left-side
            // layout uses 1024 with x -0.7.
            data.colorHolder.SetOwner(parent, 1920, chooserController);
            TransformUtils.SetAxis(data.platform, MyUtils.Transform.Axis.X, 0);
        }

        public void PutOnLeftSide(Transform parent, ChooserController chooserController)
        {
            data.colorHolder.SetOwner(parent, 1024, chooserController);
            TransformUtils.SetAxis(data.platform, MyUtils.Transform.Axis.X, -0.7f);
        }

        public class Data
        {
            public Transform platform;
            public CarViewer carViewer;
            public CarColorHolder colorHolder;

            public int level;
            public PurchasedSkins purchasedSkins;
        }

        public enum Availability
        {
            Available,
            Unlockable,
            Purchasable
        }

        /// <summary>
        /// Rotates the shown model around Y as the pointer drags; the angle is kept across SetCar
        /// calls, so a new car appears at the last angle used.
        /// </summary>
        public class CarViewer : IInputController
        {
            private const int rotationSpeed = 140;
            private Transform car;
            /// <summary>
            /// Starting yaw, in degrees.
            /// </summary>
            private float localRotation = 120;

            private void RotateCar()
            {
                car.localRotation = Quaternion.Euler(0, localRotation, 0);
            }

            public void SetCar(GameObject car)
            {
                DestroyCar();
                this.car = car.transform;
                RotateCar();
            }

            public void DestroyCar()
            {
                // Unity's bool check is false before the first SetCar and after the object has
                // been destroyed.
                if(car) {
                    Object.Destroy(car.gameObject);
                }
            }

            public void Point(Pointer pointer)
            {
                if(pointer.IsPressed) {
                    // Example: a DeltaX of 0.1 times speed 140 turns the car by -14 degrees.
                    localRotation -= pointer.DeltaX * rotationSpeed;
                    RotateCar();
                }
            }
        }

        public class Car
        {
            public Availability availability;
            public CarInfo carInfo;
            public int colorId;
            public Skin skin;
            public int skinId;

            public string carName;
            public int carId;

            public Car(int id)
            {
                SetId(id);
            }

            public void SetId(int value)
            {
                carId = value;
                // Loads the saved skin id for this car name, but the Skin object itself is only
                // set later by SetSkinId.
                carInfo = Library.stock.cars[carId];
                carName = carInfo.CarName;
                skinId = Preference.GetCarSkin(carName);
            }

            /// <summary>
            /// MemberwiseClone copies the fields, so the copy shares its CarInfo and Skin objects,
            /// while skinId and colorId change independently.
            /// </summary>
            public Car ShallowCopy { get => (Car)MemberwiseClone(); }

            public void SetSkinId(int value)
            {
                skinId = value;
                // skinId must be a valid index into carInfo.skins.
                skin = carInfo.skins[skinId];
            }
        }
    }
}
