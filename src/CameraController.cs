/*
 * Drives a camera that follows a car, updated once per physics step. Begin turns on the component
 * and its Camera and picks a following mode from Preference.camera: Behind gets DelayedTailing,
 * and any other value gets Tailing. FixedUpdate and SetDelay forward to that mode through the
 * ICamera interface. The mode field stays null until Begin sets it, so Begin must run before
 * either of them. Stop only disables the component, which halts FixedUpdate and leaves the camera
 * where it is.
 */
using UnityEngine;

public class CameraController : MonoBehaviour
{
    [Header("Requirement")]
    public new Transform transform;

    public Camera Camera {
        get {
            // Looks up the Camera on the assigned transform on every read, not on this component's
            // own object.
            return transform.GetComponent<Camera>();
        }
    }

    private interface ICamera
    {
        void Update();
        void SetDelay(float value);
    }

    private class Tailing : ICamera
    {
        private Quaternion quaternion;
        private readonly Car car;
        private readonly CameraController camera;

        public Tailing(CameraController camera, Car car)
        {
            // Parenting to the car makes the camera carry the car's position, so each step only
            // needs to update its rotation.
            camera.transform.SetParent(car.transform);
            this.car = car;
            this.camera = camera;

            if (Preference.camera == Preference.Camera.Bonnet) {
                Bonnet(camera, car);
            } else {
                Bumper(camera, car);
            }
        }

        public void Bonnet(CameraController camera, Car car)
        {
            camera.transform.localPosition = Info.carInfo.CurrentSkin.bonnetPosition;
        }

        public void Bumper(CameraController camera, Car car)
        {
            var bounds = car.Body.bounds;
            // Renderer bounds are a world-space box, so y is the full height and z is half the
            // depth. This puts the camera on top of the car at its front edge.
            var position = new Vector3(0.0f, bounds.size.y, bounds.extents.z);
            camera.transform.localPosition = position;
        }

        public void Update()
        {
            // This is a const, so Engine.fixedDeltaTime must be a constant. If it were 0.02, this
            // would be 0.1, and each step would close a tenth of the gap to the car's rotation,
            // smoothing out jolts.
            const float shakeSpeed = 5 * Engine.fixedDeltaTime;
            quaternion = Quaternion.Lerp(quaternion, car.transform.rotation, shakeSpeed);
            camera.transform.rotation = quaternion;
        }

        public void SetDelay(float value)
        {
            // Empty.
        }
    }

    private class VelocityTailing : ICamera
    {
        private Renderer target;
        private Transform point;
        private Transform transform;

        private const float lookSpeed = 4.5f;
        private const int followSpeedZ = 30;
        private float followSpeed;

        public VelocityTailing(CameraController camera, Car car)
        {
            target = car.Body;
            point = car.CameraPoint;
            transform = camera.transform;
            SetDelay(BoolUtils.ToInt(Info.carInfo.physic != DrivingPhysic.Undriftable));
        }

        public void Update()
        {
            var velocity = Library.car.rigidbody.velocity;
            velocity.y = 0;

            // Puts the camera 2 units behind the car along its flat velocity. A near-zero velocity
            // normalizes to zero, which leaves the camera at the car's position raised by 1.125.
            var worldPosition = Library.car.transform.position - velocity.normalized * 2;
            worldPosition.y += 1.125f;

            var worldRotation = Quaternion.LookRotation(target.bounds.center - transform.position, Vector3.up);
            transform.rotation = Quaternion.Lerp(transform.rotation, worldRotation, lookSpeed * Engine.fixedDeltaTime);

            transform.position = worldPosition;
        }

        private Vector3 GetNewLocalPosition(float speed)
        {
            return point.InverseTransformPoint(Vector3.Lerp(transform.position, point.position, speed * Engine.fixedDeltaTime));
        }

        public void SetDelay(float value)
        {
            followSpeed = Mathf.Lerp(12.0f, 8.0f, value);
        }
    }

    private class DelayedTailing : ICamera
    {
        private Renderer target;
        private Transform point;
        private Transform transform;

        private const float lookSpeed = 4.5f;
        private const int followSpeedZ = 35;
        private float followSpeed;

        public DelayedTailing(CameraController camera, Car car)
        {
            target = car.Body;
            point = car.CameraPoint;
            transform = camera.transform;
            SetDelay(BoolUtils.ToInt(Info.carInfo.physic != DrivingPhysic.Undriftable));
        }

        public void Update()
        {
            var worldRotation = Quaternion.LookRotation(target.bounds.center - transform.position, Vector3.up);
            transform.rotation = worldRotation;

            // Both lerps start from the same current position and are taken in the point's local
            // space. So x and y chase at followSpeed while z chases at followSpeedZ: at a 0.02
            // step that is 0.16 versus 0.7 of the gap.
            var localPosition = GetNewLocalPosition(followSpeed);
            localPosition.z = GetNewLocalPosition(followSpeedZ).z;

            transform.position = point.TransformPoint(localPosition);
        }

        private Vector3 GetNewLocalPosition(float speed)
        {
            return point.InverseTransformPoint(Vector3.Lerp(transform.position, point.position, speed * Engine.fixedDeltaTime));
        }

        public void SetDelay(float value)
        {
            // A value of 0 gives 12, 1 gives 8 and 0.5 gives 10. The constructor passes 1 unless
            // the car's physic is Undriftable.
            followSpeed = Mathf.Lerp(12.0f, 8.0f, value);
        }
    }

    private ICamera camera;

    public void FixedUpdate()
    {
        // Throws until Begin has set a mode.
        camera.Update();
    }

    public void Stop()
    {
        enabled = false;
    }

    public void Begin(Car car)
    {
        enabled = true;
        Camera.enabled = true;

        if (Preference.camera == Preference.Camera.Behind) {
            camera = new DelayedTailing(this, car);
        } else {
            camera = new Tailing(this, car);
        }
    }

    public void SetDelay(float value)
    {
        camera.SetDelay(value);
    }
}
