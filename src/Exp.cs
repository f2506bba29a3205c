/*
 * Splits a total experience amount into a level and the remainder inside that level. Each level
 * costs requiredExp times a multiplier that grows by expMultiplier per level, and levelling stops
 * at maxLevel.
 */
using UnityEngine;

public class Exp
{
    public int value;
    int required;
    public int level = 1;
    float multiplier;

    public Exp(int value)
    {
        this.value = value;
        multiplier = Engine.Account.expMultiplier;
        Update();
    }

    public float Progress => (float)value / required;

    /// <summary>
    /// Returns true only when the added amount reaches the current requirement; Update then uses up
    /// whole levels and leaves the remainder in value.
    /// </summary>
    public bool Add(int value)
    {
        this.value += value;

        if (this.value >= required)
        {
            Update();
            return true;
        }

        return false;
    }

    void Update()
    {
        // Example: requiredExp 1000 and expMultiplier 1.5 make level 1 cost 1500 and level 2 cost
        // 2250, so 4000 ends at level 3 with 250 left.
        for (int i = level; i < Engine.Account.maxLevel; i++)
        {
            required = (int)(Engine.Account.requiredExp * multiplier);

            if (value < required)
                break;

            value -= required;
            multiplier *= Engine.Account.expMultiplier;
            level++;
        }
    }

    public static Exp Get() => new Exp(global::Progress.Exp);

    public override string ToString() => $"Level: {level}\t\tProgress: {Progress}";
}
