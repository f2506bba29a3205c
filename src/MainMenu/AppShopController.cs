/*
 * Reports purchase results on the main menu as a communique: a fixed thank-you after success, and
 * the failure reason text unchanged after failure.
 */
using UnityEngine.Purchasing;

namespace MainMenu
{
    public class AppShopController : IAppShopController
    {
        private readonly MainMenu mainMenu;

        public AppShopController(MainMenu mainMenu) => this.mainMenu = mainMenu;

        public void OnCompletePurchase(Product product) => mainMenu.ShowCommunique("Purchase completed.\nThank you!");

        public void OnFailPurchase(Product product, string failureReason) => mainMenu.ShowCommunique(failureReason);
    }
}
