/*
 * Links a wheel collider to its visible mesh and its skid effects. UpdatePositionAndRotation
 * copies the collider's pose to the mesh, and only the pose's position to the effects container.
 * SetEffects must run before the emission and effect methods, which use the trail and particle
 * system it stores.
 */
using UnityEngine;

public class Wheel : MonoBehaviour
{
    public WheelCollider collider;
    public Transform transform;
    public Transform effectsContainer;

    private TrailRenderer trail;
    private ParticleSystem particleSystem;

    public void UpdatePositionAndRotation()
    {
        collider.GetWorldPose(out Vector3 position, out Quaternion rotation);
        effectsContainer.position = position;
        transform.position = position;
        transform.rotation = rotation;
    }

    public void Rotate(float y)
    {
        collider.steerAngle = y;
    }

    public void SetEffects(TrailRenderer trail, ParticleSystem particleSystem)
    {
        this.trail = trail;
        this.particleSystem = particleSystem;
    }

    public void SetEmission(float value)
    {
        var module = particleSystem.emission;
        // A value of 1 gives 90 particles per second, and 0.5 gives 45.
        module.rateOverTime = 90 * value;
    }

    public void StartEffect()
    {
        trail.emitting = true;
        particleSystem.Play();
    }

    public void StopEffect()
    {
        trail.emitting = false;
        particleSystem.Stop();
    }
}
