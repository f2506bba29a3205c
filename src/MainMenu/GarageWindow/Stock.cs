/*
 * Serializable prefabs and a parent transform that ChooserController uses to build the platform
 * and the swatch holder.
 */
using System;
using UnityEngine;

namespace MainMenu.GarageWindow
{
    [Serializable]
    public class Stock
    {
        public GameObject platformPrefab;
        public Transform carColorHolderParent;
        public GameObject carColorHolderPrefab;
    }
}
