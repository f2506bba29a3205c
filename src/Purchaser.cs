/*
 * Wraps Unity IAP for non-consumable products. The constructor registers each given id and starts
 * initialization, and OnInitialized stores the store controller and extension provider that every
 * later call needs. A processed purchase unlocks skins, removes ads, notifies the current
 * controller once and then clears it. A failed purchase reports a readable reason to the
 * controller.
 */
using UnityEngine;
using UnityEngine.Purchasing;

public class Purchaser : IStoreListener {
    private IStoreController m_StoreController;
    private IExtensionProvider m_StoreExtensionProvider;

    private IAppShopController controller;

    public Purchaser(string[] products) {
        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        int length = products.Length;
        for (int i = 0; i < length; i++) {
            builder.AddProduct(products[i], ProductType.NonConsumable);
        }
        UnityPurchasing.Initialize(this, builder);
    }


    /// <summary>
    /// Both references arrive together in OnInitialized; until then, purchase and restore requests
    /// are dropped with only a log message.
    /// </summary>
    private bool IsInitialized() {
        return m_StoreController != null && m_StoreExtensionProvider != null;
    }

    public void SetAppShopController(IAppShopController controller) {
        this.controller = controller;
    }

    public void BuyProduct(string productId) {
        if (IsInitialized()) {
            Product product = m_StoreController.products.WithID(productId);

            if (product != null && product.availableToPurchase) {
                Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));
                m_StoreController.InitiatePurchase(product);
            } else {
                Debug.Log("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
            }
        } else {
            Debug.Log("BuyProductID FAIL. Not initialized.");
        }
    }

    public void RestorePurchases() {
        if (!IsInitialized()) {
            Debug.Log("RestorePurchases FAIL. Not initialized.");
            return;
        }

        // Restoring runs only on iOS and macOS players through the Apple extension; on other
        // platforms the call does nothing. The restored flag is set whatever result the callback
        // receives.
        if (Application.platform == RuntimePlatform.IPhonePlayer ||
            Application.platform == RuntimePlatform.OSXPlayer) {
            Debug.Log("RestorePurchases started ...");

            var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();
            apple.RestoreTransactions(result => {
                Debug.Log("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
                PlayerPrefs.SetInt("purchasesrestored", 1);
            });
        
        }
    }


    public void OnInitialized(IStoreController controller, IExtensionProvider extensions) {
        m_StoreController = controller;
        m_StoreExtensionProvider = extensions;
    }

    public void OnInitializeFailed(InitializationFailureReason error) {
        Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args) {
        Product product = args.purchasedProduct;
        string productId = product.definition.id;

        var purchasedSkins = new PurchasedSkins();

        // The id unlockallskins unlocks every skin; any other product is added as a single
        // purchased skin.
        if (productId == "unlockallskins")
            purchasedSkins.UnlockAll();
        else
            purchasedSkins.Add(product);

        // Every completed purchase also turns ads off, and the controller is cleared so it is
        // notified at most once.
        AdsController.RemoveAds();
        controller?.OnCompletePurchase(product);
        controller = null;

        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason) {
        string reason = failureReason.ToString().AddSpaceBetweenCapitalLetters();
        // The controller stays set here, so a later retry still reports to it.
        controller?.OnFailPurchase(product, "Purchase failed. Reason: " + reason);
        Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason));
    }
}
