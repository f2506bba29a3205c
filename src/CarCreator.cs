/*
 * Builds a playable car from its info and a scene template. It paints and instantiates the current
 * skin model, moves its body and wheel transforms under the template, and sizes and positions the
 * colliders. It adds trail and smoke effects to the rear wheels and picks a sideways friction
 * curve per driving physic. It then destroys the leftover model and places the camera point and,
 * at night, a spot light. All work happens in the constructor as side effects on the template.
 */
using UnityEngine;

public class CarCreator
{
    public CarCreator(CarInfo info, CarTemplate template)
    {
        Skin skin = info.CurrentSkin;
        skin.Paint(info.CarName);

        CarModel model = Object.Instantiate(skin.model.gameObject).GetComponent<CarModel>();

        #region Car

        Car car = template.car;
        // Fills the car's hidden cache fields that Car itself reads later.
        car.transform = template.transform;

        Rigidbody rb = car.rigidbody = template.rigidbody;
        rb.mass = 500;

        #endregion

        #region Body

        Transform models = template.models;

        Transform body = model.body;
        body.SetParent(models);
        body.SetAsFirstSibling();
        body.name = "Body";

        // The body collider copies the model's collider size and center.
        template.bodyCollider.size = model.collider.size;
        template.bodyCollider.center = model.collider.center;

        #endregion

        #region Wheel models

        Transform wheelsContainer = template.wheelModels;

        car.wheels = template.wheels;

        int length = model.wheels.Length;
        // Every model wheel is reparented, but only the first four get colliders and settings.
        for (int a = 0; a < length; a++)
        {
            Transform wheel = model.wheels[a];
            wheel.SetParent(wheelsContainer);

            if (a < /*Wheels.AMOUNT*/4)
            {
                Vector3 position = wheel.localPosition;

                // Each collider is placed where its wheel mesh sits.
                template.wheelsColliders[a].localPosition = position;

                Wheel wheelCar = template.wheels[a];
                wheelCar.transform = wheel;

                WheelCollider wheelCollider = wheelCar.collider;
                wheelCollider.radius = info.wheel.size;
                wheelCollider.center = info.wheel.center;

                // Indices 2 and 3, the rear wheels, get trail and smoke placed at the tire bottom:
                // -size + 0.01, e.g. -0.165 for size 0.175.
                if (a > /*Wheels.FRONT_RIGHT*/1)
                {
                    Transform wheelEffectsContainer = wheelCar.effectsContainer;
                    GameObject trail = Object.Instantiate(template.tireTrail, wheelEffectsContainer);
                    trail.transform.localPosition = new Vector3(0, -info.wheel.size + 0.01f);

                    GameObject smoke = Object.Instantiate(template.smoke, wheelEffectsContainer);
                    smoke.transform.localPosition = new Vector3(0, -info.wheel.size + 0.01f);

                    wheelCar.SetEffects(trail.GetComponent<TrailRenderer>(), smoke.GetComponent<ParticleSystem>());
                }

                // Undriftable keeps slip 0.6 with grip 1.6, Porszak widens slip to 1.1, and every
                // other physic uses slip 0.9 with lower grip 1.08 and asymptote 9. For physics
                // other than Undriftable, Car.SetWheelsStiffness overwrites stiffness each step.
                if (info.physic == DrivingPhysic.Undriftable)
                {
                    wheelCollider.sidewaysFriction = new WheelFrictionCurve
                    {
                        extremumSlip = 0.6f,        //def=0.6
                        extremumValue = 1.6f,       //max=6.6
                        asymptoteSlip = 1024f,      //const
                        asymptoteValue = 10f,       //max=12
                        stiffness = 2.0f            //def=2
                    };
                }
                else if (info.physic == DrivingPhysic.Porszak)
                {
                    wheelCollider.sidewaysFriction = new WheelFrictionCurve
                    {
                        extremumSlip = 1.1f,        //def=0.6
                        extremumValue = 1.6f,       //max=6.6
                        asymptoteSlip = 1024f,      //const
                        asymptoteValue = 10f,       //max=12
                        stiffness = 2.0f            //def=2
                    };
                }
                else
                {
                    wheelCollider.sidewaysFriction = new WheelFrictionCurve
                    {
                        extremumSlip = 0.9f,        //def=0.6
                        extremumValue = 1.08f,      //max=6.6
                        asymptoteSlip = 1024f,      //const
                        asymptoteValue = 9f,        //max=12
                        stiffness = 2.0f            //def=2
                    };
                }

                wheelCar.collider = wheelCollider;
            }
        }

        model.light.Create(models);
        // Runs after every part has been moved out and the lights created, so only the empty model
        // root is destroyed.
        Object.Destroy(model.gameObject);

        rb.centerOfMass = Vector3.zero;

        // The multiplier becomes a scale of 2m - 1: 1 keeps the distance, 1.5 doubles it, 0.5
        // gives 0.
        template.cameraPoint.localPosition *= info.cameraDistanceMultiplier * 2 - 1;

        if (Info.IsNight)
        {
            Transform spotLight = Object.Instantiate(template.spotLight, template.transform).transform;
            Vector3 position = spotLight.localPosition;
            position.y = 1.5f;
            // Puts the light 1.375 units behind the front face of the model's collider.
            position.z = model.collider.size.z / 2 + model.collider.center.z - 1.375f;
            spotLight.localPosition = position;
        }

        #endregion
    }
}
