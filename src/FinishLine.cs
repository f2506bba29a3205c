using UnityEngine;

/// <summary>
/// The map scene's finish: a trigger that ends the race when the car enters it.
/// </summary>
public class FinishLine : MonoBehaviour
{
    private void OnTriggerEnter(Collider other) => Library.controller.FinishRace();
}
