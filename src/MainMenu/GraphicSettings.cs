/*
 * Graphics settings window that opens sub-windows through Menu.CreateWindow, either any given
 * prefab or the assigned FPS-limit or quality window.
 */
using UnityEngine;

namespace MainMenu
{
    public class GraphicSettings : Window
    {
        public GameObject fpsLimitWindow, qualityWindow;

        public void CreateWindow(GameObject window) => Menu.CreateWindow(window);

        public void ShowFPSLimitWindow() => Menu.CreateWindow(fpsLimitWindow);

        public void ShowQualityWindow() => Menu.CreateWindow(qualityWindow);
    }
}
