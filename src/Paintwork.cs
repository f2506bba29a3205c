/*
 * Assigns a color pack's three colors to up to three materials, skipping any that are missing.
 */
using UnityEngine;

[System.Serializable]
public class Paintwork
{
    public Material primary;
    public Material secondary;
    public Material tertiary;

    public void Set(ColorPack colorPack)
    {
        SetColor(primary, colorPack.primary);
        SetColor(secondary, colorPack.secondary);
        SetColor(tertiary, colorPack.tertiary);
    }

    private void SetColor(Material material, Color color)
    {
        if (material) {
            material.color = color;
        }
    }

    public void SetTemporary(Renderer renderer, ColorPack colorPack)
    {
        var materials = renderer.sharedMaterials;
        // The temporary materials are treated as consecutive slots starting at the one named like
        // primary. If no name matches, the index is -1 and the indexing below throws.
        int i = System.Array.FindIndex(materials, m => m.name == primary.name);

        SetColor(materials[i++], colorPack.primary);

        if (secondary) {
            SetColor(materials[i++], colorPack.secondary);
        }

        if (tertiary) {
            SetColor(materials[i++], colorPack.tertiary);
        }
    }
}
