/*
 * Holds game-wide constants: frame rate and time scales, car and map counts, medal factors,
 * account and progress limits, and per-car tuning. Car and CarAudio read the frame timing, the
 * speed multiplier and the wheel rotating speed from here.
 */
using UnityEngine;

public static class Engine
{
    public const byte appVersion = 3;

    public const int fps = 50;

    /// <summary>
    /// One frame is 1 / 50 = 0.02 real seconds, which is 0.018 seconds of scaled time, and
    /// timeMultiplier is 1 / 0.9 ≈ 1.11.
    /// </summary>
    public const float timeScale = 0.9f,
                       timeMultiplier = 1 / timeScale,
                       realSecondsPerFrame = 1f / fps,
                       fixedDeltaTime = realSecondsPerFrame * timeScale,
                       timeScaleWindows = 0.9f,
                       timeScaleGhost = 0.7f;

    private const float timeScalePhone = 0.7f;

    public const int carsAmount = 7,
                     maxColorVariants = 10,
                     maxSkin = 4;

    public const int medalsAmount = 4;
    /// <summary>
    /// Four factors in descending order, from 1.20 down to 1.00.
    /// </summary>
    public static readonly float[] medalsMultiplier = new float[medalsAmount]
    {
        1.20f,
        1.09f,
        1.04f,
        1.00f,
    };


    public static class Account
    {
        public const int maxLevel = 200,
                         requiredExp = 2000;

        public const float expMultiplier = 1.04f;

        public const byte dailyRewards = 3;

        public const int fullMapExpMultilier = 4;
    }

    public static class Car
    {
        /// <summary>
        /// Car.Speed multiplies rigidbody speed by this, e.g. 25 m/s becomes 192.
        /// </summary>
        public const float speedMultiplier = 7.68f,
                           maxSpeed = 200f;

        public const int gears = 5;

        public static class Wheel
        {
            /// <summary>
            /// Base per-step steering increment in Assistance.GetWheelsAngle, scaled by max angle
            /// over the current limit.
            /// </summary>
            public const float rotatingSpeed = 0.05f;
        }
    }

    public static class Highscore
    {
        public const byte rowsAmount = 50;
    }

    public static class Map
    {
        public const byte amount = 9,
                          sectionAmount = 4,
                          typeAmount = 2,
                          amountPerLand = 3,
                          amountInType = 36;
    }

    public static class Progress
    {
        public const float customisationEveryLevel = 0.5f;

        public const int skinEveryLevel = 5,
                         unlockableSkins = 3;
    }

    public static class Time
    {
        public const float decimals = 1000,
                           visibleDecimals = 100,
                           hiddenDecimals = 10;
    }
}
