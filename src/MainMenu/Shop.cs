/*
 * Shop window for buying skins for the car shown by a garage SkinChooser, which SetGarage
 * supplies. Each action closes the window first and then hands off to the chooser, or to AppShop
 * for restoring. Restore results go through a private controller that refreshes the chooser's
 * skins on every completed product but forwards only the first completion to the menu's handler.
 */
using MainMenu.GarageWindow;
using UnityEngine;
using UnityEngine.Purchasing;

namespace MainMenu
{
    public class Shop : Window
    {
        public GameObject[] buttons;
        public GameObject descriptionObject;
        private SkinChooser skinChooser;

        public GameObject RestoreButton
        {
            // The third button is treated as the restore button.
            get { return buttons[2]; }
        }

        public void SetGarage(SkinChooser skinChooser)
        {
            this.skinChooser = skinChooser;
        }

        public void BuySkin()
        {
            Quit();
            skinChooser.PurchaseSkin();
        }

        public void BuyAllSkins()
        {
            Quit();
            skinChooser.PurchaseAllSkins();
        }

        public void RestorePurchases()
        {
            Quit();
            AppShop.RestorePurchases(new AppShopController(Menu, skinChooser));
        }

        private class AppShopController : IAppShopController
        {
            private readonly MainMenu mainMenu;
            private readonly SkinChooser skinChooser;
            /// <summary>
            /// Set by the first completed product, so that later completions in the same restore
            /// are not forwarded.
            /// </summary>
            private bool viewed = false;

            public AppShopController(MainMenu mainMenu, SkinChooser skinChooser)
            {
                this.mainMenu = mainMenu;
                this.skinChooser = skinChooser;
            }

            public void OnCompletePurchase(Product product)
            {
                // With no chooser set, only the forwarding step runs.
                skinChooser?.UpdateSkins();
                if(!viewed) {
                    mainMenu.appShopController.OnCompletePurchase(product);
                    viewed = true;
                }
            }

            public void OnFailPurchase(Product product, string failureReason)
            {
                // Every failure is forwarded, whether or not a completion came earlier.
                mainMenu.appShopController.OnFailPurchase(product, failureReason);
            }
        }
    }
}
