/*
 * Holds inspector references to a car prefab's parts and effect prefabs, with no behavior of its
 * own.
 */
using UnityEngine;

public class CarTemplate : MonoBehaviour
{
    [Header("Car")]
    public Car car;
    public new Transform transform;
    public new Rigidbody rigidbody;
    public Transform colliders;
    public Transform models;
    public BoxCollider bodyCollider;
    public Transform wheelModels;
    public Transform[] wheelsColliders;
    public Wheel[] wheels;

    [Header("Other")]
    public Transform cameraPoint;

    [Header("Prefabs")]
    public GameObject spotLight;
    public GameObject tireTrail;
    public GameObject smoke;
}
