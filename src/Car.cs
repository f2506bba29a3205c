/*
 * Drives a car through Unity wheel colliders on each physics step. Gas and brake flags become
 * motor and brake torque, and steering input becomes a front-wheel angle. On cars whose physic is
 * not Undriftable, it also sets sideways friction and a drift state. Begin must run first, and
 * AddAssistance or RemoveAssistance must set a control before the first FixedUpdate, because
 * FixedUpdate calls control without a null check. FixedUpdate samples velocity, clears the
 * per-step torque and light values, sums wheel rpm, lets braking assistance adjust the brake, then
 * steers, applies torque, moves the wheel models and decays the start boost. The nested control
 * and braking classes read and write the car's private fields directly.
 */
using System;
using System.Collections;
using UnityEngine;

public class Car : MonoBehaviour
{
    [Header("Data")]
    public int brake = 300;

    [Header("Motor")]
    public float acceleration = 0.7f;

    public float maxSpeed = 180;

    [Space]
    [Header("State")]
    public bool gasPressed;

    public bool brakePressed;

    /// <summary>
    /// Steering after the control has processed it. RawControl multiplies it by wheelsRotation.max,
    /// and Assistance eases its own angle toward it.
    /// </summary>
    public float wheelRotation;

    #region Properties

    public CarInfo.WheelsRotation wheelsRotation;

    #endregion

    #region Cache

    [HideInInspector]
    public Rigidbody rigidbody;

    [HideInInspector]
    public Transform transform;

    [HideInInspector]
    public Wheel[] wheels;

    #endregion

    /// <summary>
    /// Either 0 or 1 for the current step, reset at the top of FixedUpdate; Ride multiplies it by
    /// brake.
    /// </summary>
    float brakeValue;

    /// <summary>
    /// Besides driving the lamps, this is the per-step signal that the car is braking (Brake) or
    /// reversing (Reverse), read by SetDriftBonus and Assistance.SetRotationBonus.
    /// </summary>
    CarLight.Type lightsType;

    float motorValue;

    /// <summary>
    /// Sum of the four wheel collider rpms; its sign decides whether a pedal brakes or drives.
    /// </summary>
    float rpm;

    private float power = 1f;

    /// <summary>
    /// 1 means not drifting. BeginDrift sets 0.75, further braking drops it to the 0.5 minimum, and
    /// RemoveDriftBonus raises it back to 1.
    /// </summary>
    private float stiffnessStrength = 1f;

    public float readyWheelsAngle;

    /// <summary>
    /// Motor value used while reversing; it is negative, so torque pulls backward.
    /// </summary>
    float reversing;

    /// <summary>
    /// Speed cached once per FixedUpdate in display units (rigidbody speed times 7.68).
    /// </summary>
    float speed;

    /// <summary>
    /// Torque multiplier that starts at 2 and loses 0.005 each step down to 1, so the start boost
    /// fades over (2 - 1) / 0.005 = 200 fixed steps.
    /// </summary>
    float speedBoost;

    /// <summary>
    /// Scales collision strength in DetectCollision before damage is reported.
    /// </summary>
    float damageMultiplier;

    private Motor motor;

    public CarLight carLight;

    private CarAudio carAudio;

    private DrivingPhysic drivingPhysic;

    private RawControl control;

    /// <summary>
    /// Created only when the preference enables it; otherwise it stays null and FixedUpdate skips
    /// it.
    /// </summary>
    private IBrakingAssistance brakingAssistance;

    private const float beginningBoost = 2f,
                        duration = 4f,
                        boostReduction = 0.005f;

    /// <summary>
    /// reversing is computed from acceleration before acceleration is replaced by
    /// info.accelerationPower, so the default 0.7 gives a reversing value of -0.28.
    /// </summary>
    public void Begin(CarInfo info, CarTemplate template, CarLight light, CarAudio audio)
    {
        carLight = light;
        carAudio = audio;

        reversing = -0.4f * acceleration;

        motor = new Motor(this, info.motor);
        acceleration = info.accelerationPower;
        maxSpeed = info.maxSpeed;
        SetBrake(info.brake);

        drivingPhysic = info.physic;
        // Clears every rigidbody constraint so the car can move and rotate freely.
        rigidbody.constraints = RigidbodyConstraints.None;

        // Turns on FixedUpdate; Brake turns it off again.
        enabled = true;

        wheelsRotation = info.wheelsRotation;

        damageMultiplier = info.damageMultiplier;

        if (Preference.brakingAssistance == Preference.BrakingAssistance.Enabled)
        {
            brakingAssistance = new SlowBraking(this);
        }

        SetBeginningBoost();
    }

    /// <summary>
    /// Snapshot taken at the start of each step. DetectCollision, which runs after the physics
    /// step, compares it with the new rigidbody values to measure an impact.
    /// </summary>
    private Vector3 velocity, angularVelocity;

    void FixedUpdate()
    {
        velocity = rigidbody.velocity;
        angularVelocity = rigidbody.angularVelocity;

        // Only PressGas and PressBreak set these again, so with no pedal pressed the car coasts
        // with no torque and no lights.
        motorValue = brakeValue = 0;
        lightsType = CarLight.Type.None;

        speed = Speed;

        CountRpm();

        motor.Update();

        // Runs before the pedals so Ride uses the brake value it has just set.
        brakingAssistance?.Assist();

        // Brake wins when both pedals are held.
        if (brakePressed) PressBreak();
        else if (gasPressed) PressGas();

        if (drivingPhysic != DrivingPhysic.Undriftable)
            control.SetRotationBonus();

        carLight.UpdateLights(lightsType);
        carAudio.Play(motor.sound);

        // Turn runs before Ride, and friction is updated inside Turn, so both torques apply to the
        // freshly configured wheels.
        Turn();
        Ride();

        RotateWheels();
        ReduceBoost();
    }

    /// <summary>
    /// The car counts as sliding when its velocity direction points more than about 16 degrees off
    /// its nose (forward component below 0.96). A zero velocity normalizes to zero, so a car at
    /// rest also reports true.
    /// </summary>
    public bool Drift => transform.InverseTransformDirection(velocity.normalized).z < 0.96f;

    public void AddAssistance() => control = new Assistance(this);

    public void RemoveAssistance() => control = new RawControl(this);

    private void ReduceBoost()
    {
        speedBoost -= boostReduction;
        if (speedBoost < 1)
            speedBoost = 1;
    }

    void SetBeginningBoost()
    {
        speedBoost = beginningBoost;
    }

    /// <summary>
    /// Disables the component so FixedUpdate no longer overwrites the wheels, then holds every
    /// wheel with zero motor torque and full brake torque.
    /// </summary>
    public void Brake(int strength)
    {
        enabled = false;

        SetBrake(strength);
        AllWheels(wheel =>
        {
            wheel.collider.motorTorque = 0;
            wheel.collider.brakeTorque = brake;
        });
    }

    void SetBrake(int value)
    {
        brake = value;
    }

    /// <summary>
    /// A negative rpm means the wheels roll backward, so gas first brakes with brake lights until
    /// they stop; then it drives forward.
    /// </summary>
    void PressGas()
    {
        if (rpm < 0)
        {
            brakeValue = 1;
            lightsType = CarLight.Type.Brake;
        }
        else motorValue = motor.acceleration;
    }

    /// <summary>
    /// While the wheels roll forward this brakes. Once rpm is zero or below, it drives with the
    /// negative reversing value and shows reverse lights.
    /// </summary>
    void PressBreak()
    {
        if (rpm > 0)
        {
            brakeValue = 1;
            lightsType = CarLight.Type.Brake;
        }
        else
        {
            motorValue = reversing;
            lightsType = CarLight.Type.Reverse;
        }
    }

    /// <summary>
    /// Applies the stored steering input, asks the control for an angle, and on driftable physics
    /// scales that angle by the drift factor and rewrites the friction. Only the two front wheels
    /// are turned.
    /// </summary>
    void Turn()
    {
        RotateWheel();

        readyWheelsAngle = control.GetWheelsAngle(speed);

        if (drivingPhysic != DrivingPhysic.Undriftable)
        {
            readyWheelsAngle *= GetStiffnessStrengthValue();
            SetWheelsStiffness();
        }

        FrontWheels(wheel => wheel.Rotate(readyWheelsAngle));
    }

    private void OnCollisionEnter(Collision collision) => DetectCollision();

    private void OnCollisionStay(Collision collision) => DetectCollision();

    /// <summary>
    /// Example: a velocity change of 5 and an angular change of 2 give 2 * 0.6 = 1.2, so (5 + 1.2)
    /// * damageMultiplier 1 = 6.2. That reports 6.2 * 1.6 / 100 = 0.0992 damage and, being above
    /// 1.5, cancels any drift. Totals below 1 are ignored, as is every hit in free ride.
    /// </summary>
    void DetectCollision()
    {
        if (Info.freeRide)
            return;

        float angularBoost = (angularVelocity - rigidbody.angularVelocity).magnitude * 0.6f;
        float velocityBoost = ((velocity - rigidbody.velocity).magnitude + angularBoost) * damageMultiplier;
        if (velocityBoost < 1)
            return;

        Library.controller.DamageCar(velocityBoost * 1.6f / 100);

        if (velocityBoost > 1.5f)
            CancelDrift();
    }

    public void PressBrake(bool value) => brakePressed = value;

    public void PressGas(bool value) => gasPressed = value;

    private float wheelRotationValue;

    /// <summary>
    /// Only stores the raw input; the control applies it on the next FixedUpdate.
    /// </summary>
    public void RotateWheel(float value) => wheelRotationValue = value;

    void RotateWheel() => control.SetWheelRotation(wheelRotationValue);

    private bool cancelDrift;

    /// <summary>
    /// The two rotation speeds are per-step steering increments for Assistance, smaller while
    /// drifting. RemoveDriftBonus waits up to timeUntilDriftBonusStartsDisapearing seconds, then
    /// adds driftLossPerFrame each step, so recovering from 0.5 to 1 takes 20 steps.
    /// </summary>
    private const float driftableCarSpeedRotation = 0.02f,
                        undriftableCarSpeedRotation = 0.1f,
                        timeToFullDriftBonus = 0.01f,
                        timeUntilDriftBonusDisapears = 0.4f,
                        timeUntilDriftBonusStartsDisapearing = 0.5f,
                        driftBonusPerFrame = 1f,
                        driftLossPerFrame = 0.025f;

    /// <summary>
    /// Increases on every step with brake or reverse lights; RemoveDriftBonus stops as soon as this
    /// changes.
    /// </summary>
    uint driftBonusStep;

    public void SetPower(float value) => power = value;

    /// <summary>
    /// Drift stiffness ranges from 0.5 to 1 and starts at 0.75.
    /// </summary>
    const float maxStiffnessStrength = 1f,
                minStiffnessStrength = 0.5f,
                diffStiffnessStrength = maxStiffnessStrength - minStiffnessStrength,
                startStiffnessStrength = (minStiffnessStrength + maxStiffnessStrength) / 2;

    /// <summary>
    /// Multiplier on the steering angle while drifting, active between speed 30 and 125. getBonus
    /// at speed 75 with stiffness 0.75 gives -2 * (-0.25) * (2.6 - 1) + 1 = 1.8. The value ramps in
    /// from 1 over speeds 30–45 and back out to 1 over 120–125; at stiffness 1 getBonus is exactly
    /// 1.
    /// </summary>
    float GetStiffnessStrengthValue()
    {
        float getBonus() => -2 * (stiffnessStrength - 1) * (Mathf.Lerp(2.2f, 3, (speed - 50) / 50) - 1) + 1;

        if (speed < 30 || speed > 125)
            return 1;

        if (speed < 45)
            return Mathf.Lerp(1, getBonus(), (speed - 30) / 15);
        else if (speed > 120)
            return Mathf.Lerp(getBonus(), 1, (speed - 125 + /*125-MaxSpeed*/5) / 5);

        return getBonus();
    }

    /// <summary>
    /// Starts the rear tire effects and slows Assistance steering to 0.02 per step.
    /// </summary>
    public void BeginDrift()
    {
        stiffnessStrength = startStiffnessStrength;

        BackWheels(wheel => wheel.StartEffect());
        control.SetRotationSpeed(driftableCarSpeedRotation);
    }

    /// <summary>
    /// While the removal coroutine runs, this only raises a flag so the coroutine ends the drift
    /// itself instead of both paths running.
    /// </summary>
    public void CancelDrift()
    {
        if (IsDrifting)
        {
            if (removingDriftBonus)
                cancelDrift = true;
            else
                EndDrift();
        }
    }

    public void EndDrift()
    {
        stiffnessStrength = 1;

        BackWheels(wheel => wheel.StopEffect());
        control.SetRotationSpeed(undriftableCarSpeedRotation);
    }

    /// <summary>
    /// Called once per step from SetWheelsStiffness. Braking above speed 30 starts a drift on the
    /// first step, and the next braking step subtracts 1, which the clamp holds at 0.5. Reverse
    /// lights end the drift. With no lights and the wheels centered, an ongoing drift starts fading
    /// out.
    /// </summary>
    public void SetDriftBonus()
    {
        if (lightsType != CarLight.Type.None)
        {
            if (lightsType == CarLight.Type.Brake)
            {
                if (speed > 30)
                {
                    if (stiffnessStrength == 1f)
                        BeginDrift();
                    else
                    {
                        stiffnessStrength--;

                        if (stiffnessStrength < minStiffnessStrength)
                            stiffnessStrength = minStiffnessStrength;
                    }
                }
            }
            else
            {
                EndDrift();
            }

            driftBonusStep++;
        }
        else
        {
            if (!removingDriftBonus && stiffnessStrength != 1 && readyWheelsAngle.ToSign() == 0)
                StartCoroutine(RemoveDriftBonus());
        }
    }

    private bool removingDriftBonus;

    /// <summary>
    /// The first loop waits, for up to about 0.5 s, while the wheels stay turned. The second loop
    /// raises stiffness by 0.025 each step until it reaches 1. Both stop early if the car slides
    /// (Drift), if a new braking step changes driftBonusStep, or if CancelDrift raised the flag.
    /// </summary>
    IEnumerator RemoveDriftBonus()
    {
        removingDriftBonus = true;

        uint step = driftBonusStep;
        float time = Engine.fixedDeltaTime / 2;

        WaitForFixedUpdate waitForFixedUpdate = new WaitForFixedUpdate();
        while (!Drift
            && driftBonusStep == step
            && !cancelDrift
            && readyWheelsAngle.ToSign() != 0
            && time < timeUntilDriftBonusStartsDisapearing)
        {
            yield return waitForFixedUpdate;
            time += Engine.fixedDeltaTime;
        }

        while (!Drift
            && driftBonusStep == step
            && !cancelDrift)
        {
            stiffnessStrength += driftLossPerFrame;

            if (stiffnessStrength >= 1)
            {
                EndDrift();
                break;
            }

            yield return waitForFixedUpdate;
        }

        // A cancel requested during the fade is handled here, and the flag is cleared for the next
        // drift.
        if (cancelDrift)
        {
            cancelDrift = false;
            EndDrift();
        }

        removingDriftBonus = false;
    }

    /// <summary>
    /// Last emission value sent to the wheels, so an unchanged value is not sent again each step.
    /// </summary>
    private float oldSmokeEmission;
    private void SetSmokeEmission(float value)
    {
        // Maps a bonus of 0.5 to 1 and 1 to 0, e.g. 0.75 gives 0.5; bonuses below 0.5 are capped
        // at 1.
        value = 1 - (value - 0.5f) / 0.5f;

        if (value > 1)
            value = 1;

        if (value == oldSmokeEmission)
            return;

        BackWheels(wheel => wheel.SetEmission(value));

        oldSmokeEmission = value;
    }

    /// <summary>
    /// Front-left wheel, whose sideways friction curve serves as the template for all four.
    /// </summary>
    Wheel Wheel => wheels[/*Index.FRONT_LEFT*/0];

    private delegate void WheelAction(Wheel wheel);

    /// <summary>
    /// Indices 0 and 1 are the front wheels and 2 and 3 the rear, matching FrontWheels and
    /// BackWheels.
    /// </summary>
    void AllWheels(WheelAction action)
    {
        for (int a = 0; a < /*Wheels.AMOUNT*/4; a++)
            action(wheels[a]);
    }

    void BackWheels(WheelAction action)
    {
        for (int a = 2; a < 4 /*Wheels.AMOUNT*/; a++)
            action(wheels[a]);
    }

    void FrontWheels(WheelAction action)
    {
        for (int a = 0; a < 2/*Wheels.BACK_LEFT*/; a++)
            action(wheels[a]);
    }

    void RotateWheels() => AllWheels(wheel => wheel.UpdatePositionAndRotation());

    /// <summary>
    /// Copies the front-left curve, sets only its stiffness, and writes it to all four wheels.
    /// Stiffness is Lerp(2, 5, (speed - 135) / 100), which stays 2 up to speed 135 and is 3.5 at
    /// 185, times the braking bonus. SetDriftBonus runs first so the bonus sees this step's drift
    /// state.
    /// </summary>
    void SetWheelsStiffness()
    {
        WheelFrictionCurve wheelFriction = Wheel.collider.sidewaysFriction;

        SetDriftBonus();

        float stiffnessSpeedBonus = GetBrakingStiffnesSpeedBonus();

        SetSmokeEmission(stiffnessSpeedBonus);

        wheelFriction.stiffness = Mathf.Lerp(2, 5, (speed - 135) / 100) * stiffnessSpeedBonus;

        AllWheels(wheel => wheel.collider.sidewaysFriction = wheelFriction);
    }

    /// <summary>
    /// Returns 1 when not drifting or outside speeds 5–125. Otherwise it is stiffness * speed /
    /// 100, e.g. 0.5 at speed 80 gives 0.4, ramped in from 1 over 5–20 and out to 1 over 120–125.
    /// </summary>
    float GetBrakingStiffnesSpeedBonus()
    {
        float getStiffness() => stiffnessStrength * speed / 100;

        if (speed < 5 || speed > 125 || stiffnessStrength == 1)
            return 1;

        if (speed < 20)
            return Mathf.Lerp(1, stiffnessStrength * 0.2f, (speed - 5) / 15);
        else if (speed > 120)
            return Mathf.Lerp(stiffnessStrength * 1.2f, 1, (speed - 125 + 5) / 5);

        return getStiffness();
    }

    /// <summary>
    /// Both properties search the hierarchy on every call.
    /// </summary>
    public Renderer Body => GetComponentInChildren<MeshRenderer>();

    public Transform CameraPoint => transform.Find("CameraPoint");

    public void OnFinish()
    {
        Brake(1000);
        carAudio.Stop();
        BackWheels(wheel => wheel.StopEffect());
    }

    public void OnQuit() => carLight.UpdateLights(CarLight.Type.None);

    public void Set(Vector3 position, Vector3 rotation)
    {
        transform.position = position;
        // The incoming rotation is offset by 90 degrees on x and 180 on y before it is applied.
        rotation.x += 90f;
        rotation.y += 180F;
        transform.rotation = Quaternion.Euler(rotation);
    }

    void CountRpm()
    {
        rpm = 0;
        AllWheels(wheel => rpm += wheel.collider.rpm);
    }

    /// <summary>
    /// Motor torque goes to the front wheels only: 325 * motorValue * speedBoost * power, e.g. 325
    /// * 0.5 * 2 * 1 = 325. Brake torque goes to all four.
    /// </summary>
    void Ride()
    {
        float value = 325 * motorValue * speedBoost * power;

        FrontWheels(wheel => wheel.collider.motorTorque = value);

        value = brake * brakeValue;
        AllWheels(wheel => wheel.collider.brakeTorque = value);
    }

    public bool IsBreking => lightsType == CarLight.Type.Brake;

    #region Virtuals

    public bool IsDrifting => stiffnessStrength != 1;

    public bool IsReversing => brakePressed && rpm <= 0;

    public float Speed
    {
        // Rigidbody speed times 7.68, e.g. 25 m/s reads as 192; the getter uses the velocity
        // sampled at the start of the step.
        get => velocity.magnitude * Engine.Car.speedMultiplier;
        set => rigidbody.velocity /= SpeedRate;
    }

    /// <summary>
    /// Uses the speed cached in the last FixedUpdate, not a fresh reading.
    /// </summary>
    public float SpeedRate => speed / maxSpeed;

    #endregion

    /// <summary>
    /// Steering with no smoothing: the angle is the input times the car's maximum wheel angle at
    /// any speed.
    /// </summary>
    private class RawControl
    {
        protected Car car;

        public RawControl(Car car) => this.car = car;

        public virtual float GetWheelsAngle(float speed) => car.wheelRotation * car.wheelsRotation.max;

        public virtual void SetWheelRotation(float value) => car.wheelRotation = value;

        public virtual void SetRotationBonus() { }

        public virtual void SetRotationSpeed(float value) { }
    }

    /// <summary>
    /// Smooths steering toward the input and narrows the maximum wheel angle as speed rises.
    /// </summary>
    private class Assistance : RawControl
    {
        /// <summary>
        /// Each Assistance has its own array, so the change made for Undriftable cars in the
        /// constructor stays with that car.
        /// </summary>
        private readonly int[] speedTresholds = new int[]
        {
            0,
            50,
            100,
            200
        };

        /// <summary>
        /// Sign of the previous input, used to detect a change of direction and as the full-lock
        /// value in SetRotationBonus.
        /// </summary>
        private int lastWheelRotationSign;

        private float rotationSpeed;

        private float wheelsAngle;

        public Assistance(Car car) : base(car)
        {
            // Reads the globally selected car info rather than the car passed in.
            CarInfo info = Info.carInfo;
            rotationSpeed = undriftableCarSpeedRotation;

            if (info.physic == DrivingPhysic.Undriftable)
                speedTresholds[0] = 30;
        }

        public override void SetRotationSpeed(float value) => rotationSpeed = value;

        /// <summary>
        /// Reversing the input direction snaps steering to 0 first, then it moves toward the input
        /// by rotationSpeed per step, e.g. 10 steps from 0 to 1 at 0.1, or 50 steps while drifting
        /// at 0.02.
        /// </summary>
        public override void SetWheelRotation(float value)
        {
            int sign = value.ToSign();

            if (lastWheelRotationSign != sign)
            {
                car.wheelRotation = 0;
            }

            car.wheelRotation = Mathf.MoveTowards(car.wheelRotation, value, rotationSpeed);

            lastWheelRotationSign = sign;
        }

        /// <summary>
        /// Thresholds 0, 50, 100 and 200 pair with max, firstPhase, secondPhase and thirdPhase.
        /// With the defaults, speed 75 gives (75 - 50) / 50 = 0.5 and Lerp(16, 7, 0.5) = 11.5;
        /// above 200, Lerp clamps to thirdPhase. The angle then moves by 0.05 * max / limit per
        /// step, about 0.104 here, so it turns faster when the limit is small.
        /// </summary>
        public override float GetWheelsAngle(float speed)
        {
            float wheelsRotation = car.wheelsRotation.max;
            for (int a = 2; a >= 0; a--)
            {
                float treshold = speedTresholds[a];
                if (speed >= treshold)
                {
                    wheelsRotation = (speed - treshold) / (speedTresholds[a + 1] - treshold);
                    wheelsRotation = Mathf.Lerp(car.wheelsRotation[a], car.wheelsRotation[a + 1], wheelsRotation);

                    break;
                }
            }
            wheelsAngle = Mathf.MoveTowards(wheelsAngle, car.wheelRotation, Engine.Car.Wheel.rotatingSpeed * car.wheelsRotation.max / wheelsRotation);

            return wheelsRotation * wheelsAngle;
        }

        /// <summary>
        /// While braking above speed 30 with the wheels turned, steering snaps to full lock (-1, 0
        /// or 1) in the direction of the last input.
        /// </summary>
        public override void SetRotationBonus()
        {
            if (car.lightsType != CarLight.Type.None && car.lightsType == CarLight.Type.Brake && car.speed > 30f)
            {
                int sign = wheelsAngle.ToSign();

                if (sign != 0)
                    car.wheelRotation = wheelsAngle = lastWheelRotationSign;
            }
        }
    }

    /// <summary>
    /// Called once per FixedUpdate, before the pedals are handled.
    /// </summary>
    public interface IBrakingAssistance
    {
        void Assist();
    }

    /// <summary>
    /// While braking, steering and moving, the brake torque loses 2% per step, so after 35 steps it
    /// is about 0.98^35 ≈ 49% of the base. On release the base brake is restored once. The base is
    /// read at construction, which in Begin comes after SetBrake(info.brake).
    /// </summary>
    public class SlowBraking : IBrakingAssistance
    {
        private readonly Car car;

        private readonly int brake;
        private float assistanceBrake;
        private bool lastValue;

        public SlowBraking(Car car)
        {
            this.car = car;
            brake = car.brake;
            assistanceBrake = brake;
        }

        public void Assist()
        {
            bool value = car.brakePressed && car.wheelRotationValue != 0 && car.speed > 0;

            if (value)
            {
                car.SetBrake((int)assistanceBrake);
                assistanceBrake *= 0.98f;
            }
            else if (lastValue)
            {
                assistanceBrake = brake;
                car.SetBrake(brake);
            }

            lastValue = value;
        }
    }

    /// <summary>
    /// Because currentBrake starts at the interval, the first assisted step switches the brake on
    /// at once; releasing restores the full brake and resets the cycle.
    /// </summary>
    public class IntervalBraking : IBrakingAssistance
    {
        private const float interval = 0.1f;

        private readonly Car car;

        private readonly int brake;
        private readonly int assistanceBrake;
        private bool lastValue, shouldBrake;
        private float currentBrake = interval;

        public IntervalBraking(Car car)
        {
            this.car = car;
            brake = car.brake;
            assistanceBrake = brake;
        }

        public void Assist()
        {
            bool value = car.brakePressed && car.wheelRotationValue != 0 && car.speed > 0;

            if (value)
            {
                if (currentBrake >= interval)
                {
                    currentBrake = 0;

                    shouldBrake = !shouldBrake;
                    car.SetBrake(shouldBrake ? assistanceBrake : 0);
                }
                else
                {
                    // The counter grows by 0.02 per step, so the brake toggles on or off every
                    // sixth step. Rounding to hundredths stops float drift from delaying it.
                    currentBrake = Mathf.Round((currentBrake + Engine.realSecondsPerFrame) * 100) / 100;
                }
            }
            else if (lastValue)
            {
                car.SetBrake(brake);
                shouldBrake = false;
                currentBrake = interval;
            }

            lastValue = value;
        }
    }
}
