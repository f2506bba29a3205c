using UnityEngine;

/// <summary>
/// Hands the chosen control scheme's input to the car each frame of a race.
/// </summary>
public class Control : MonoBehaviour
{
    private IControl control;
    private Car car;

    /// <summary>
    /// A null control chooses the scheme by Preference.control. A steering wheel turns the car's
    /// wheels as it is; the other schemes get the car's steering help.
    /// </summary>
    public void Begin(IControl control, Car car)
    {
        this.control = control ?? new AxisControl(Preference.control != Preference.Control.SteeringWheel);
        this.car = car;

        if (this.control.Assistance)
            car.AddAssistance();
        else
            car.RemoveAssistance();
    }

    public void RunUpdate()
    {
        control.Update();
        car.PressGas(control.Gas);
        car.PressBrake(control.Brake);
        car.RotateWheel(control.WheelRotation);
    }

    /// <summary>
    /// Keyboard, joystick and steering wheel all read the Vertical and Horizontal axes; touch
    /// schemes are not offered on this platform.
    /// </summary>
    private class AxisControl : IControl
    {
        public bool Assistance { get; }
        public bool Gas { get; private set; }
        public bool Brake { get; private set; }
        public float WheelRotation { get; private set; }

        public AxisControl(bool assistance) => Assistance = assistance;

        public void Update()
        {
            float vertical = Input.GetAxis("Vertical");
            Gas = vertical > 0;
            Brake = vertical < 0;
            WheelRotation = Input.GetAxis("Horizontal");
        }
    }
}
