/*
 * Static front for in-app purchases. Initialize must run first to build the Purchaser. After that,
 * Purchase and RestorePurchases hand the caller's controller to it and forward the request. When
 * Device reports no Internet connection, they report the failure to the controller at once
 * instead.
 */
using UnityEngine;

public class AppShop : MonoBehaviour {
    public static bool PurchasesRestored => PlayerPrefs.GetInt("purchasesrestored").ToBool();
    private static Purchaser purchaser;


    public static void Initialize(string[] products) {
        purchaser = new Purchaser(products);
    }

    public static void Purchase(IAppShopController controller, string product) {
        if (Device.InternetConnection) {
            purchaser.SetAppShopController(controller);
            purchaser.BuyProduct(product);
        } else {
            controller.OnFailPurchase(null, "No Internet connection");
        }
    }

    public static void RestorePurchases(IAppShopController controller) {
        if (Device.InternetConnection) {
            purchaser.SetAppShopController(controller);
            purchaser.RestorePurchases();
        } else {
            controller.OnFailPurchase(null, "No Internet connection");
        }
    }
}
