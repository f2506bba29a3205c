/*
 * Toggles emission on a car's brake or reverse light material so that at most one of them is lit.
 * UpdateLights remembers the current type, which starts as None, turns off the old type's material
 * and turns on the new one. None maps to no material.
 */
using UnityEngine;

public class CarLight : MonoBehaviour
{
    [Header("Requirement")]
    public Material reverseLights;
    public Material brakeLights;

    private CarLight.Type type;

    public enum Type
    {
        None,
        Reverse,
        Brake,
    }

    private bool GetLightMaterial(CarLight.Type type, out Material material)
    {
        material = null;

        if (type == CarLight.Type.None) {
            return false;
        }

        material = type == CarLight.Type.Brake
            ? brakeLights
            : reverseLights;

        return true;
    }

    public void UpdateLights(CarLight.Type type)
    {
        // Repeating the same type does nothing.
        if (this.type == type) {
            return;
        }

        if (GetLightMaterial(this.type, out Material material)) {
            TurnOffLights(material);
        }

        if (GetLightMaterial(type, out material)) {
            TurnOnLights(material);
        }

        this.type = type;
    }

    public static void TurnOffLights(Material material)
    {
        material.DisableKeyword("_EMISSION");
    }

    public static void TurnOnLights(Material material)
    {
        material.EnableKeyword("_EMISSION");
    }
}
