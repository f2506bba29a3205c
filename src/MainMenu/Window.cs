/*
 * Main-menu window base that links a global Window to its WindowsController. Menu casts the
 * controller to MainMenu, which fails for any other controller type, and IsGame reports exactly
 * that case.
 */
using System;
using UnityEngine;

namespace MainMenu
{
    public class Window : global::Window
    {
        [Header("Window")] 
        public GameObject gameObject;

        public Func<bool> onReturn;

        protected MainMenu Menu
        {
            get { return (MainMenu)windowsController.controller; }
        }

        public bool IsGame
        {
            get { return !(windowsController.controller is MainMenu); }
        }

        public void SetWindowsController(WindowsController windowsController)
        {
            this.windowsController = windowsController;
        }
    }
}
