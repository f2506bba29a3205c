/*
 * Gameplay settings window whose buttons open sub-windows through Menu.CreateWindow. CreateWindow
 * accepts any prefab, while the five Show methods each open one of the assigned window fields:
 * braking assistance, camera, car ghost, controls or music.
 */
using UnityEngine;

namespace MainMenu
{
    public class Gameplay : Window
    {
        public GameObject brakingAssistanceWindow, cameraWindow, carGhostWindow, controlsWindow, musicWindow;

        public void CreateWindow(GameObject window) => Menu.CreateWindow(window);

        public void ShowBrakingAssistanceWindow() => Menu.CreateWindow(brakingAssistanceWindow);

        public void ShowCameraWindow() => Menu.CreateWindow(cameraWindow);

        public void ShowCarGhostWindow() => Menu.CreateWindow(carGhostWindow);

        public void ShowControlsWindow() => Menu.CreateWindow(controlsWindow);

        public void ShowMusicWindow() => Menu.CreateWindow(musicWindow);
    }
}
