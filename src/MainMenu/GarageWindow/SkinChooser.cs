/*
 * Lets the garage step through a car's skins, decides whether the shown skin can be selected,
 * needs a player level or must be bought, and labels the garage button to match. Selecting stores
 * the skin and car colour in preferences; a buyable skin opens the shop instead, which reports
 * back through IAppShopController. After a purchase, availability is recomputed before the main
 * menu's shop controller is told.
 */
using System;
using UnityEngine.Purchasing;

namespace MainMenu.GarageWindow
{
    public class SkinChooser : ChooserController, IAppShopController
    {
        public SkinChooser(GarageWindow window, int carId) : base(window) { car.SetId(carId); }
        public SkinChooser(GarageWindow window, ChooserController other) : base(window, other) { }

        public override void Change(bool next)
        {
            // next.ToSign() gives the step direction that AdjustId uses to pick the neighbouring
            // skin id.
            int skin = car.carInfo.skins.AdjustId(car.skinId, next.ToSign());
            CreateSkin(skin);
            SetAvailability();

            // Only the skin saved for this car gets its saved colour back; any other previewed
            // skin shows the default colour.
            if (skin == Preference.GetCarSkin(car.carName)) LoadCarColor();
            else SetDefaultCarColor();
        }               
       
        public bool SetSkin()
        {
            if (!TrySet) return false;
            
            Preference.SetCarSkin(car.carName, car.skinId);
            SaveCarColor();

            return true;
        }

        /// <summary>
        /// Runs the delegate at the availability's integer value, so the order here and in Text
        /// must follow the enum's order.
        /// </summary>
        private bool TrySet => new Func<bool>[]
        {
            () => true,
            () =>
            {
                window.MainMenu.ShowCommunique($"Level {car.skin.requirementLevel.skin} is required");
                return false;
            },
            () =>
            {
                ShowShop();
                return false;
            },
        }[(int)car.availability]();

        private string Text => new []
        {
            "Select",
            "Locked",
            "Buy",
        }[(int)car.availability];

        private Availability GetAvailability()
        {
            // Parsed as skinId 0 or (not buyable and unlocked at the player's level), so skin 0 is
            // always available.
            if (car.skinId == 0 || !(Progress.IsSkinBuyable(car.skinId)) && car.skin.IsSkinUnlocked(data.level)) return Availability.Available;
            if (Progress.IsSkinBuyable(car.skinId)) return AllSkinsUnlocked || IsSkinPurchased ? Availability.Available : Availability.Purchasable;
            else return Availability.Unlockable;
        }

        internal void SetAvailability()
        {
            car.availability = GetAvailability();
            window.button.text.text = Text;
        }

        private void ShowShop()
        {
            window.MainMenu.ShowShop(this);
        }

        public bool AllSkinsUnlocked => data.purchasedSkins.unlockAll;
        public bool IsSkinPurchased => data.purchasedSkins.IsPurchased(car.skin);

        public void PurchaseAllSkins() => AppShop.Purchase(this, "unlockallskins");
        public void PurchaseSkin() => AppShop.Purchase(this, car.skin.Name);

        public void OnCompletePurchase(Product product)
        {
            UpdateSkins();
            window.MainMenu.appShopController.OnCompletePurchase(product);
        }

        public void OnFailPurchase(Product product, string failureReason) =>
            window.MainMenu.appShopController.OnFailPurchase(product, failureReason);

        public void UpdateSkins()
        {
            // A fresh purchase record, then availability is recomputed so the button text follows
            // it.
            data.purchasedSkins = new PurchasedSkins();
            SetAvailability();
        }
    }
}
