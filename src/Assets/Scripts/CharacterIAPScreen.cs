/*
 * Shows a snapping carousel of all game characters and turns the focused one's unlock state into a
 * single action button: play, buy through the shop, open a cross-promotion store page, or nothing
 * while locked. Scroll items are built once, on the first display, and reused after that. Each
 * time the screen is pushed, their unlock stats are re-read from the unlocker, the collection
 * counter is refreshed, and the carousel is laid out again for the current screen height. Focus
 * events from the scroll fill in the name, description and button text. A shop purchase callback,
 * subscribed only while the screen is on the stack, unlocks the bought character and refreshes
 * everything. Init must run before AddedToStack, since it injects dependencies and creates the
 * focus event and the purchase delegate.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Atlas;
using FENBENOR;
using FENBENOR.IAP;

namespace DiscoDave
{
    /// <summary>
    /// Pairs a character definition with its live unlock stats and its carousel widget; UnlockStats
    /// stays unset until UpdateDataForScrollItem runs for the item.
    /// </summary>
    class ScrollItem
    {
        public CharacterDef CharacterData;
        public CharacterUnlockStats UnlockStats;
        public UICharacterWrapper UICharacter;
    }

    public class CharacterIAPScreen : MonoBehaviour, IScreen
    {
        [SerializeField]
        private GameObject _snappingScrollPanel;

        [SerializeField]
        private SnappingScroll _snappingScroll;

        [SerializeField]
        private UICharacterWrapper _characterItemComponentPrefab;

        [SerializeField]
        private Text _characterNameText;

        [SerializeField]
        private Text _buttonText;

        [SerializeField]
        private Text _collectionInfoText;

        [SerializeField]
        private Text _characterDescriptionText;

        [SerializeField]
        private GameObject _canvas3DCamera;

        [Atlas.Dependency]
        private ScreenStack _screenStack;

        [Atlas.Dependency]
        private Shop _shop;

        [Atlas.Dependency]
        private CharacterUnlocker _characterUnlocker;

        [Atlas.Dependency]
        private PlayerProfile _playerProfile;

        [Atlas.Dependency]
        private ILocalizer _localizer;

        /// <summary>
        /// Built on the first push and kept for the screen's lifetime. Its order follows
        /// GameCharacters.All and also the carousel order, so a focus or snapped index from the
        /// scroll indexes straight into this array.
        /// </summary>
        private ScrollItem[] _scrollItems;
        private ScrollFocusEvent _onItemFocus;
        /// <summary>
        /// Held in a field so the same delegate is added on push and removed on pop.
        /// </summary>
        private Action<string> _shopPurchaseHandler;
        

        public void Init()
        {
            IOC.InjectDependeciesInto(this);
            _shopPurchaseHandler = OnCharacterPurchased;
            _onItemFocus = new ScrollFocusEvent();
            _onItemFocus.AddListener(OnItemFocus);
        }

        private ScrollItem BuildScrollItem(CharacterDef characterData)
        {
            // Loads the character's model prefab from Resources and wraps a fresh instance in a
            // new copy of the UI wrapper prefab. Both copies are created on every call, which
            // happens once per character when the array is first built.
            GameObject prefab = Resources.Load(characterData.PrefabPath) as GameObject;
            GameObject instance = UnityEngine.Object.Instantiate(prefab);
            GameObject component = UnityEngine.Object.Instantiate(_characterItemComponentPrefab.gameObject);
            UICharacterWrapper componentInstance = component.GetComponent<UICharacterWrapper>();
            componentInstance.Init(instance);
            return new ScrollItem
            {
                CharacterData = characterData,
                UICharacter = componentInstance
            };
        }

        private void UpdateDataForScrollItem(ScrollItem item)
        {
            item.UnlockStats = _characterUnlocker.GetCharacterUnlockDetails(item.CharacterData.Id);
        }

        private void UpdateUIForScrollItem(ScrollItem item)
        {
            var unlockStats = item.UnlockStats;
            bool isUnlocked = unlockStats.Unlocked;
            item.UICharacter.SetAvailable(isUnlocked);
        }

        private ScrollItem[] BuildScrollItems()
        {
            ScrollItem[] scrollItemsArray = new ScrollItem[GameCharacters.All.Length];
            for (int i = 0; i < GameCharacters.All.Length; i++)
            {
                var characterData = GameCharacters.All[i];
                ScrollItem scrollItem = BuildScrollItem(characterData);
                scrollItemsArray[i] = scrollItem;
            }
            return scrollItemsArray;
        }

        private int GetUnlockedCharactersCount(ScrollItem[] characters)
        {
            int unlockedCharacters = 0;
            for(int i=0; i<characters.Length; i++)
            {
                // Needs UnlockStats filled in first, which is why AddedToStack calls UpdateItems
                // before this count.
                unlockedCharacters += characters[i].UnlockStats.Unlocked? 1 : 0;
            }
            return unlockedCharacters;
        }

        public void AddedToStack(ScreenParams paramz)
        {
            BecameVisible();
            // Reuses the existing items on later pushes so character instances are not created
            // again.
            _scrollItems = _scrollItems ?? BuildScrollItems();
            UpdateItems();
            var unlockedCharacters = GetUnlockedCharactersCount(_scrollItems);
            // Fills the localized counter with the unlocked count and the total, e.g. 3 and 10.
            _collectionInfoText.text = _localizer.Get("UNLOCK_STATS",
                                            unlockedCharacters.ToString(),
                                            _scrollItems.Length.ToString());

            // build UI
            var characterGOs = _scrollItems.Select(x => x.UICharacter.gameObject);
            var scrollParams = new ScrollLayoutParams();
            // Sizes scale with Screen.height in integer arithmetic. For example, a height of 960
            // gives spacing 200, normal scale 120 and snapped scale 240, so the snapped item is
            // about twice as large.
            scrollParams.ItemSpacing = Screen.height * 100 / 480;
            scrollParams.ItemNormalScale = Screen.height * 100 / 800;
            scrollParams.ItemSnappedScale = Screen.height * 200 / 800;
            _snappingScroll.Init(characterGOs, scrollParams);
            _snappingScroll.OnItemFocus = _onItemFocus;

            // Subscribed on every push and removed in RemovedFromStack, so purchases are handled
            // only while the screen is on the stack.
            _shop.OnProductPurchased += _shopPurchaseHandler;
        }

        public void RemovedFromStack()
        {
            BecameHidden();
            _shop.OnProductPurchased -= OnCharacterPurchased;
        }

        private void ShowSnappingScroll()
        {
            _snappingScrollPanel.SetActive(true);
        }

        private void HideSnappingScroll()
        {
            _snappingScrollPanel.SetActive(false);
        }

        private bool CanPlayWith(CharacterUnlockStats unlockStats)
        {
            return unlockStats.Unlocked;
        }

        private bool CanBuy(CharacterUnlockStats unlockStats)
        {
            return unlockStats.UnlockableByIAP && unlockStats.IAPProduct.AvailableToPurchase;
        }

        private bool IsCrossPromoted(CharacterUnlockStats unlockStats)
        {
            return unlockStats.UnlockableByCrossPromotion;
        }

        /// <summary>
        /// Priority is play, then buy, then cross-promotion, then locked. ButtonHandler checks the
        /// same predicates in the same order, so the label matches the action taken.
        /// </summary>
        private string GetButtonText(ScrollItem item)
        {
            var unlockStats = item.UnlockStats;
            if (CanPlayWith(unlockStats))
            {
                return _localizer.Get("PLAY");
            }
            else if (CanBuy(unlockStats))
            {
                // Shows the store's price string instead of a localized word.
                return unlockStats.IAPProduct.CurrencyPrice;
            }
            else if (IsCrossPromoted(unlockStats))
            {
                return _localizer.Get("UNLOCK");
            }
            else
            {
                return _localizer.Get("LOCKED");
            }
        }

        private void OnItemFocus(int itemIndex)
        {
            var item = _scrollItems[itemIndex];
            _characterNameText.text = item.CharacterData.Name;
            _characterDescriptionText.text = item.CharacterData.Description;
            _buttonText.text = GetButtonText(item);
        }

        /// <summary>
        /// Does nothing while the carousel is between items, or when the snapped character is
        /// locked with no purchase or cross-promotion route.
        /// </summary>
        public void ButtonHandler()
        {
            var state = _snappingScroll.GetState();
            if (state.Snapped)
            {
                var item = _scrollItems[state.SnappedItemIndex];
                var unlockStats = item.UnlockStats;

                // if user can already play with this character, start the game
                if (CanPlayWith(unlockStats))
                {
                    StartGame(item.CharacterData.Id);
                }
                // otherwise if the character can be unlocked via IAP, purchase it
                else if (CanBuy(unlockStats))
                {
                    var productId = item.UnlockStats.IAPProduct.Id;
                    // Only starts the purchase; the unlock happens later in OnCharacterPurchased
                    // when the shop raises OnProductPurchased.
                    _shop.Purchase(productId);
                }
                // otherwise if the character can be unlocked via cross promotion
                else if (IsCrossPromoted(unlockStats))
                {
                    HandleCrossPromotion(item);
                }
            }
        }

        private void HandleCrossPromotion(ScrollItem item)
        {
            var unlockStats = item.UnlockStats;
            // Opens the partner store page, then unlocks the character in the profile straight
            // away without waiting on any result from the redirect. After that it refreshes just
            // this item and the button label.
            var redirect = new RateUs(unlockStats.CrossPromotion.StoreURL);
            redirect.Redirect();
            _playerProfile.UnlockCharacter(unlockStats.Character.Id);
            UpdateDataForScrollItem(item);
            UpdateUIForScrollItem(item);
            _buttonText.text = GetButtonText(item);
        }

        public void BackButtonHandler()
        {
            _screenStack.Pop();
        }

        private void StartGame(string characterId)
        {
            _playerProfile.SelectedCharacterId = characterId;
            // Stores the selection, then unwinds the stack down to the scene screen before pushing
            // gameplay.
            _screenStack.PopUntil(Screens.Scene);
            _screenStack.Push(Screens.Gameplay);
        }

        private void OnCharacterPurchased(string productId)
        {
            // Refreshes all items rather than one, since the product id goes to the unlocker
            // without being mapped to an item here. It then re-runs the focus update for the
            // snapped index.
            _characterUnlocker.IAPUnlock(productId);
            UpdateItems();
            UpdateTextOnButton();
        }

        private void UpdateTextOnButton()
        {
            var state = _snappingScroll.GetState();
            OnItemFocus(state.SnappedItemIndex);
        }

        private void UpdateItems()
        {
            foreach(var item in _scrollItems)
            {
                UpdateDataForScrollItem(item);
                UpdateUIForScrollItem(item);
            }
        }

        /// <summary>
        /// Hides the 3D canvas camera and the carousel panel along with the screen; BecameVisible
        /// turns all three back on.
        /// </summary>
        public void BecameHidden()
        {
            _canvas3DCamera.SetActive(false);
            HideSnappingScroll();
            gameObject.SetActive(false);
        }

        public void BecameVisible()
        {
            _canvas3DCamera.SetActive(true);
            ShowSnappingScroll();
            gameObject.SetActive(true);
        }
    }
}
