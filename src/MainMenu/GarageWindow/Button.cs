/*
 * Serializable holder for a button's Text label; outside free ride, Garage sets this label to
 * "Select".
 */
using System;
using UnityEngine.UI;

namespace MainMenu.GarageWindow
{
    [Serializable]
    public class Button
    {
        public Text text;
    }
}
