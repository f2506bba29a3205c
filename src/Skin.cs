/*
 * Defines a car skin asset: its model, color variants, paintwork and camera bonnet position.
 * Painting picks a variant either by the car's saved color preference or by index. Unlocking
 * compares byte-sized requirement levels against a player level.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Custom/Skin")]
public class Skin : ScriptableObject
{
    public CarModel model;
    public ColorPack[] colorVariants;
    public Paintwork paintwork;

    [Header("Info")]
    public Vector3 bonnetPosition = new Vector3(0.0f, 0.658f, 0.225f);

    [Header("Auto assigned")]
    public RequirementLevel requirementLevel;

    public string Name {
        get {
            return name.ToLower();
        }
    }

    public class RequirementLevel
    {
        public byte skin;
        public byte[] colorVariants;

        public RequirementLevel(int colorVariants)
        {
            this.colorVariants = new byte[colorVariants];
        }
    }

    public void Paint(string carName)
    {
        // Throws if the saved index is outside colorVariants.
        var pack = colorVariants[Preference.GetCarColor(carName)];
        paintwork.Set(pack);
    }

    public void Paint(int colorId)
    {
        paintwork.Set(colorVariants[colorId]);
    }

    public bool IsSkinUnlocked(int level)
    {
        // A requirement equal to the level already counts as unlocked.
        return requirementLevel.skin <= level;
    }

    public bool IsColorVariantUnlocked(int level, int colorId)
    {
        return requirementLevel.colorVariants[colorId] <= level;
    }
}
