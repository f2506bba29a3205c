/*
 * Asset holding one car's tuning: speed, acceleration, motor type, driving physic, steering
 * limits, brake, sounds, skins, wheel size, camera distance and damage scaling. Its id is its
 * position in Library.stock.cars, and the current skin comes from the preference saved under the
 * asset name.
 */
using System;
using UnityEngine;
using static Engine.Account;

[CreateAssetMenu(menuName = "Custom/Car Info")]
public class CarInfo : ScriptableObject
{
    /// <summary>
    /// A serialized string separate from the asset name, which CarName reads through base.name.
    /// </summary>
    public string name;

    public string CarName => base.name;

    /// <summary>
    /// Array.IndexOf returns -1 when this asset is not in the stock list.
    /// </summary>
    public int Id => Array.IndexOf(Library.stock.cars, this);

    #region Properties
    [Header("Data")]
    [Header("Motor")]
    public int maxSpeed;

    public float acceleration;

    [Range(0, 1)]
    public float accelerationPower;

    public Drivetrain drivetrain;

    public Motor.Type motor;

    public DrivingPhysic physic;

    public WheelsRotation wheelsRotation;

    [Header("Other")]
    public int brake = 300;
    #endregion

    #region Requirement

    [Header("Requirement")]
    public Sound sound;

    [Serializable]
    public class Sound
    {
        public AudioClip clip;

        public Vector2[] idle, vmax, gears;

        public Vector2 slow;
    }

    public Skin[] skins;

    public Skin CurrentSkin => skins[CurrentSkinId];

    #endregion

    #region Info

    [Header("Info")]
    public float cameraDistanceMultiplier = 1f;

    public Wheel wheel;

    [Serializable]
    public class Wheel
    {
        public float size = 0.175f;
        public Vector3 center = new Vector3(0, 0.1f, 0);
    }

    public float damageMultiplier = 1f;

    #endregion

    public int CurrentSkinId => Preference.GetCarSkin(CarName);

    [Serializable]
    public class WheelsRotation
    {
        /// <summary>
        /// Index 0 is max, 1 firstPhase, 2 secondPhase, and any other index thirdPhase; Assistance
        /// uses 0 to 3.
        /// </summary>
        public float this[int index]
        {
            get
            {
                switch (index)
                {
                    case 0: return max;
                    case 1: return firstPhase;
                    case 2: return secondPhase;
                    default: return thirdPhase;
                }
            }
        }

        public float max = 24;

        public float firstPhase = 16;

        public float secondPhase = 7;

        public float thirdPhase = 2f;
    }
}
