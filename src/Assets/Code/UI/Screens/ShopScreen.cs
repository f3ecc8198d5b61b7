/*
 * Shows the ad-removal and coin-multiplier products and a restore option. Each time it becomes
 * visible it rebuilds both buttons from the shop's product data and the profile. A bought product
 * hides its button and shows a purchased marker, and a product that is not available shows a
 * localized LOCKED label. While on the stack it refreshes itself when either product is bought.
 * Restore reports its progress and result through the message text.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DiscoDave
{
    public class ShopScreen : MonoBehaviour, FENBENOR.IScreen
    {
        private const string LOCKED = "LOCKED";

        [SerializeField] private Text _message;
        [SerializeField] private Button _coinButton;
        [SerializeField] private Button _adsButton;
        [SerializeField] private GameObject _purchasedCoin;
        [SerializeField] private GameObject _purchasedAds;

        [SerializeField] private Button _restoreButton;
        [SerializeField] private GameObject _restoreArea;

        [Atlas.Dependency] private FENBENOR.ScreenStack _screenStack;
        [Atlas.Dependency] private PlayerProfile _playerProfile;
        [Atlas.Dependency] private FENBENOR.ILocalizer _localizer;
        [Atlas.Dependency] private FENBENOR.IAP.Shop _shop;

        public void Init()
        {
            IOC.InjectDependeciesInto(this);
            _adsButton.onClick.AddListener(BuyAdsRemove);
            _coinButton.onClick.AddListener(BuyCoinMultiplier);
            _restoreButton.onClick.AddListener(RestorePurchases);
        }

        private void OnProductPurchased(string productId)
        {
            // Only these two products trigger a refresh; other purchase ids are ignored.
            if (productId == IAPs.AdRemoval.Id ||
                productId == IAPs.CoinMultiplier.Id)
            {
                BecameVisible();
            }
        }

        public void AddedToStack(FENBENOR.ScreenParams paramz)
        {
            BecameVisible();
            // The handler is added on push and removed in RemovedFromStack, so purchases are only
            // watched while this screen is on the stack.
            _shop.OnProductPurchased += OnProductPurchased;
        }

        private void ConfigureButton(
            Button button,
            GameObject alternativeMessage,
            FENBENOR.IAP.ShopProduct meta)
        {
            // A product counts as bought if the profile records it or the shop reports it as
            // owned.
            bool purchased = _playerProfile.HasBoughtProduct(meta.Id) || meta.Owned;

            button.gameObject.SetActive(!purchased);
            // The button can be pressed only when the product is not bought and is available.
            // Otherwise the price text falls back to the localized LOCKED string.
            button.interactable = !purchased && meta.AvailableToPurchase;
            string buttonPrice = meta.AvailableToPurchase ? meta.CurrencyPrice : _localizer.Get(LOCKED);
            button.GetComponentInChildren<Text>().text = buttonPrice;
            alternativeMessage.gameObject.SetActive(purchased);
        }

        private void ConfigureCoinMultiplier()
        {
            string productId = IAPs.CoinMultiplier.Id;
            FENBENOR.IAP.ShopProduct meta = _shop.GetProduct(productId);

            ConfigureButton(_coinButton, _purchasedCoin, meta);
        }

        private void ConfigureRemoveAds()
        {
            string productId = IAPs.AdRemoval.Id;
            FENBENOR.IAP.ShopProduct meta = _shop.GetProduct(productId);

            ConfigureButton(_adsButton, _purchasedAds, meta);
        }

        private void BuyAdsRemove()
        {
            _shop.Purchase(IAPs.AdRemoval.Id);
        }

        private void BuyCoinMultiplier()
        {
            _shop.Purchase(IAPs.CoinMultiplier.Id);
        }

        private void RestorePurchases()
        {
            _message.text = _localizer.Get("RESTORING");

            // The message first shows RESTORING and is replaced by RESTORED or COULD_NOT_RESTORE
            // when the shop calls back with the result.
            _shop.RestorePurchases((bool ok) =>
            {
                _message.text = ok ?
                    _localizer.Get("RESTORED") : _localizer.Get("COULD_NOT_RESTORE");
            });
        }

        public void RemovedFromStack()
        {
            BecameHidden();
            _shop.OnProductPurchased -= OnProductPurchased;
        }

        public void BecameVisible()
        {
            gameObject.SetActive(true);
            ConfigureRemoveAds();
            ConfigureCoinMultiplier();
            ConfigureRestorePurchases();
            // Every refresh clears the message, so a purchase that triggers BecameVisible also
            // wipes any restore text shown.
            _message.text = string.Empty;
        }

        private void ConfigureRestorePurchases()
        {
            _restoreArea.SetActive(false);
        }

        public void BecameHidden()
        {
            gameObject.SetActive(false);
        }

        public void BackButtonHandler()
        {
            _screenStack.Pop();
        }
    }
}
