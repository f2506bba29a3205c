/*
 * Turns a car's speed into an acceleration value and an engine-sound state each time Update runs.
 * Multiplying the speed rate by the gear count gives an rpm: its whole part picks a gear and its
 * fraction is the progress through that gear. That gear's curve, chosen once in the constructor by
 * motor type, scales car.acceleration. Sound records which clip and how far into it should play,
 * and its comparison methods relate one sound state to an earlier one.
 */
using UnityEngine;

public class Motor
{
    public Sound sound;
    public float acceleration;
    private System.Func<float, float>[] accelerationLevels;

    private Car car;
    private readonly int gears;

    public enum Type
    {
        NaturallyAspirated,
        Turbo,
        None,
    }

    public class Sound
    {
        public readonly Type type;
        public readonly int clipId;
        public readonly float progress;

        public enum Type
        {
            Idle,
            Gears,
            V_Max,
        }

        public Sound(Type type)
        {
            this.type = type;
        }

        public Sound(Type type, int gear, float gearProgress) : this(type)
        {
            clipId = gear;
            progress = gearProgress;
        }

        /// <summary> [ Speed: (new) - (old) > 0 ] || [ Delay: (new) - (old) < 0 ] </summary>
        public float GetDelayDifference(Sound old, float[] gearsLengths)
        {
            float delay = 0;

            // With lengths {2, 3, 4}, a new sound in clip 0 at 0.5 against an old one in clip 1 at
            // 0.25 sums 2 + 3 = 5, then subtracts 1 + 2.25, giving 1.75. If the new clip is higher
            // than the old one, the loop adds nothing.
            for (int i = clipId; i <= old.clipId; ++i) {
                delay += gearsLengths[i];
            }

            // Takes off what this sound has played of its gear and what the old one had left of
            // its own.
            delay -= progress * gearsLengths[clipId] + (1 - old.progress) * gearsLengths[old.clipId];

            return delay;
        }

        public bool IsSlowingDown(Sound old)
        {
            return clipId < old.clipId || clipId == old.clipId && progress < old.progress;
        }

        public override string ToString()
        {
            return string.Format("Type: {0}\t\tGear: {1}\t\tProgress: {2}", type, clipId, progress);
        }
    }

    public Motor(Car car, Type type)
    {
        this.car = car;

        // Any type other than NaturallyAspirated, None included, gets the turbo curves. The gear
        // count then comes from the number of curves, which is 6 for both types.
        if (type == Type.NaturallyAspirated) {
            NaturallyAspirated();
        } else {
            Turbo();
        }

        gears = accelerationLevels.Length;
        sound = new(Sound.Type.Idle);
    }

    public void Update()
    {
        var speedRate = car.SpeedRate;
        // With 6 gears, a speed rate of 0.5 gives rpm 3.0, which is gear index 3 (4th) at progress
        // 0. A rate of 1 or more gives gear 6 and takes the V_Max branch.
        var rpm = speedRate * gears;
        int gear = (int)rpm;

        /// If player has maximum speed.
        if (gear >= gears) {
            sound = new(Sound.Type.V_Max);
            acceleration = 0;
            return;
        }

        var gearProgress = rpm - gear;
        var levelRate = accelerationLevels[gear](gearProgress);
        acceleration = levelRate * car.acceleration;

        // Once V_Max is playing, it is kept while rpm stays above 0.95 with the gas held, so only
        // the acceleration changes.
        if (IsEnableVMaxTrigger(rpm)) {
            return;
        }

        sound = speedRate < 0.01f
            ? new(Sound.Type.Idle)
            : new(Sound.Type.Gears, gear, gearProgress);
    }

    public void NaturallyAspirated()
    {
        accelerationLevels = new System.Func<float, float>[]
        {
            x => 0.79f, // 1st
            x => 0.79f, // 2nd
            x => 0.71f, // 3rd
            x => 0.65f, // 4th
            x => 0.62f, // 5th
            x => 0.61f, // 6th
        };
    }

    /// <summary>
    /// Gear 1 rises from 0.50 to 0.80 and gear 2 from 0.80 to 0.95, so each curve starts where the
    /// last one ended. Gears 3 to 6 then fall to 0.86, 0.77, 0.68 and 0.60.
    /// </summary>
    public void Turbo()
    {
        accelerationLevels = new System.Func<float, float>[]
        {
            x => 0.50f + x * x * 0.3f, // 1st
            x => 0.80f + Mathf.Sqrt(x) * (0.95f - 0.80f), // 2nd
            x => 0.95f + x * x * (0.86f - 0.95f), // 3rd
            x => 0.86f + x * x * (0.77f - 0.86f), // 4th
            x => 0.77f + x * x * (0.68f - 0.77f), // 5th
            x => 0.68f + x * x * (0.60f - 0.68f), // 6th
        };
    }

    private bool IsEnableVMaxTrigger(float rpm)
    {
        if (sound.type != Sound.Type.V_Max) {
            return false;
        }

        bool hasReachedMaxSpeed = rpm > 0.95f;
        bool isGasPressed = car.gasPressed;

        return hasReachedMaxSpeed && isGasPressed;
    }
}
