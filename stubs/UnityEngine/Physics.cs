// Stand-in for Unity's physics: plain kinematics, no physics engine. Each fixed step a Rigidbody
// moves along its forward axis, driven by its WheelColliders' motor torque less their brake torque;
// the steered wheels turn its heading. Box colliders stop it (it slides along their face, turned
// along it) or trigger.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum RigidbodyConstraints { None, FreezeAll }

    public class Rigidbody : Component
    {
        public float mass = 1;
        public Vector3 velocity, angularVelocity, centerOfMass;
        public RigidbodyConstraints constraints;
        internal readonly HashSet<Collider> touching = new HashSet<Collider>();
        /// <summary>
        /// These are read-only here, so moving the body goes through its transform. Unity's
        /// Rigidbody.position and rotation can be set.
        /// </summary>
        public Vector3 position => transform.position;
        public Quaternion rotation => transform.rotation;
    }

    public class Collider : Component
    {
        public bool isTrigger, enabled = true;
        public Rigidbody attachedRigidbody => GetComponentInParentRigidbody();
        internal virtual bool Contains(Vector3 point) => false;
        internal virtual Vector3 Normal(Vector3 from) => Vector3.zero;

        Rigidbody GetComponentInParentRigidbody()
        {
            for (var t = transform; t != null; t = t.parent)
                if (t.gameObject.GetComponent<Rigidbody>() is Rigidbody body)
                    return body;
            return null;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center, size = Vector3.one;

        Vector3 Local(Vector3 point) => transform.InverseTransformPoint(point) - center;

        internal override bool Contains(Vector3 point)
        {
            var p = Local(point);
            return Math.Abs(p.x) <= size.x / 2 && Math.Abs(p.y) <= size.y / 2 && Math.Abs(p.z) <= size.z / 2;
        }

        /// <summary>The world normal of the face that a point outside the box lies beyond.</summary>
        internal override Vector3 Normal(Vector3 from)
        {
            var p = Local(from);
            float dx = Math.Abs(p.x) - size.x / 2, dy = Math.Abs(p.y) - size.y / 2, dz = Math.Abs(p.z) - size.z / 2;
            var local = dx >= dy && dx >= dz ? new Vector3(Math.Sign(p.x), 0, 0) : dz >= dy ? new Vector3(0, 0, Math.Sign(p.z)) : new Vector3(0, Math.Sign(p.y), 0);
            return transform.rotation * local;
        }
    }

    [Serializable]
    public struct WheelFrictionCurve
    {
        public float extremumSlip, extremumValue, asymptoteSlip, asymptoteValue, stiffness;
    }

    public class WheelCollider : Collider
    {
        public float radius = 0.5f, motorTorque, brakeTorque, steerAngle, rpm;
        public Vector3 center;
        /// <summary>
        /// The step below stores this curve but never reads it. In Unity the sideways friction
        /// curve sets how much a wheel grips across its axis.
        /// </summary>
        public WheelFrictionCurve sidewaysFriction;
        internal float spin;

        public void GetWorldPose(out Vector3 position, out Quaternion rotation)
        {
            position = transform.TransformPoint(center);
            rotation = transform.rotation * Quaternion.Euler(spin, steerAngle, 0);
        }
    }

    public class Collision
    {
        public Collider collider;
    }

    public static class Physics
    {
        const float rollingResistance = 0.05f;

        public static bool Raycast(Ray ray, out RaycastHit hit)
        {
            // Every ray misses in this stub and the hit stays default. Unity casts the ray against
            // the scene's colliders.
            hit = default;
            return false;
        }

        internal static void Step(float dt)
        {
            var live = PlayerLoop.LiveObjects().Where(go => go.activeInHierarchy).ToList();
            var colliders = live.SelectMany(go => go.components.OfType<Collider>()).Where(c => c.enabled && !(c is WheelCollider)).ToList();
            foreach (var body in live.SelectMany(go => go.components.OfType<Rigidbody>()).ToList())
                if (body && body.constraints != RigidbodyConstraints.FreezeAll)
                    Move(body, dt, colliders.Where(c => c.attachedRigidbody != body).ToList());
        }

        static void Move(Rigidbody body, float dt, List<Collider> colliders)
        {
            var transform = body.transform;
            var wheels = body.GetComponentsInChildren<WheelCollider>();
            Vector3 forward = transform.forward;
            float speed = Vector3.Dot(body.velocity, forward);

            if (wheels.Length > 0)
            {
                float motor = wheels.Sum(w => w.motorTorque / w.radius), brake = wheels.Sum(w => w.brakeTorque / w.radius) / body.mass * dt;
                speed += motor / body.mass * dt;
                speed = Math.Abs(speed) <= brake ? 0 : speed - Math.Sign(speed) * brake;
                speed -= speed * rollingResistance * dt;
                var steered = wheels.OrderByDescending(w => Math.Abs(w.steerAngle)).First();
                float wheelBase = wheels.Max(w => w.transform.localPosition.z) - wheels.Min(w => w.transform.localPosition.z);
                float yawRate = speed * MathF.Tan(steered.steerAngle * Mathf.Deg2Rad) / (wheelBase > 0.1f ? wheelBase : 2.5f);
                transform.rotation = Quaternion.AngleAxis(yawRate * dt * Mathf.Rad2Deg, Vector3.up) * transform.rotation;
                body.angularVelocity = new Vector3(0, yawRate, 0);
                forward = transform.forward;
                foreach (var wheel in wheels)
                {
                    wheel.rpm = speed / (2 * MathF.PI * wheel.radius) * 60;
                    wheel.spin = (wheel.spin + wheel.rpm * 6 * dt) % 360;
                }
            }

            body.velocity = forward * speed;
            Vector3 from = transform.position, to = from + body.velocity * dt;
            var hits = new List<Collider>();

            foreach (var collider in colliders.Where(c => !c.isTrigger && c.Contains(to)))
            {
                // A solid box takes away the motion into its face; the body slides along it.
                Vector3 normal = collider.Normal(from);
                to -= normal * Vector3.Dot(to - from, normal);
                body.velocity -= normal * Vector3.Dot(body.velocity, normal);
                hits.Add(collider);
            }
            transform.position = to;
            // A body that meets a face turns along it.
            if (hits.Count > 0 && body.velocity.magnitude > 0.01f)
                transform.rotation = Quaternion.LookRotation(body.velocity * Math.Sign(speed), Vector3.up);

            foreach (var collider in hits)
                Tell(body, collider, body.touching.Contains(collider) ? "OnCollisionStay" : "OnCollisionEnter", new Collision { collider = collider });
            // A collider left since the last step is simply dropped, with no OnCollisionExit,
            // which Unity sends.
            body.touching.Clear();
            body.touching.UnionWith(hits);

            var own = body.GetComponentInChildren<Collider>();
            // Only entry into a trigger is reported here. Unity also sends OnTriggerStay and
            // OnTriggerExit.
            foreach (var trigger in colliders.Where(c => c.isTrigger && c.Contains(to) && !c.Contains(from)))
                Tell(body, trigger, "OnTriggerEnter", own, trigger);
        }

        static void Tell(Rigidbody body, Collider other, string message, object toOther, object toBody = null)
        {
            foreach (var script in other.gameObject.components.OfType<MonoBehaviour>().ToList())
                PlayerLoop.Send(script, message, toOther);
            foreach (var script in body.gameObject.components.OfType<MonoBehaviour>().ToList())
                PlayerLoop.Send(script, message, toBody ?? toOther);
        }
    }
}
