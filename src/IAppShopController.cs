/*
 * Receives Unity IAP results: a completed purchase, or a failed purchase together with its reason.
 */
using UnityEngine.Purchasing;

public interface IAppShopController
{
    void OnCompletePurchase(Product product);
    void OnFailPurchase(Product product, string failureReason);
}
