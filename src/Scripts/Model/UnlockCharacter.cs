/*
 * Unlocks characters in the player profile through in-app purchases, an unlock-all call, or a coin
 * lottery, and reports each character's unlock options. Unlocking only ever goes through
 * UnlockCharacter, which accepts only ids found in the full character list. Offers are looked up
 * by character id, or found by scanning for a matching product id, and CharacterOffers.Empty is
 * used when nothing matches.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using FENBENOR;
using FENBENOR.IAP;

using UnityEngine;

namespace DiscoDave
{

    public class CharacterUnlocker
    {
		const int UNLOCK_COINS = 100;
        private Shop _shop;
        private PlayerProfile _playerProfile;
        private List<CharacterDef> _allCharacters;
        private Dictionary<string, CharacterOffer> _charactersData;

        public CharacterUnlocker(Shop shop, PlayerProfile playerProfile, List<CharacterDef> allCharacters, Dictionary<string, CharacterOffer> charactersData)
        {
            _shop = shop;
            _playerProfile = playerProfile;
            _allCharacters = allCharacters;
            _charactersData = charactersData;
        }

        /// <summary>
        /// Finds the offer whose IAP product id equals productId and unlocks that offer's
        /// character.
        /// </summary>
        public void IAPUnlock(string productId)
        {
            var offer = GetOfferForProduct(productId);
            UnlockCharacter(offer.CharacterDef.Id);
        }

        private bool UnlockCharacter(string characterId)
        {
            // Ids not found in _allCharacters are refused and leave the profile unchanged.
            if (IsValidCharacter(characterId))
            {
                _playerProfile.UnlockCharacter(characterId);
                return true;
            }
            return false;
        }

        public void UnlockAllCharacters()
        {
            for (int i = 0; i < _allCharacters.Count; i++)
            {
                UnlockCharacter(_allCharacters[i].Id);
            }
        }

        private bool IsValidCharacter(string characterId)
        {
            return _allCharacters.Exists(x => x.Id == characterId);
        }

        public CharacterUnlockStats GetCharacterUnlockDetails(string characterId)
        {
            var offer = GetOfferForCharacter(characterId);

            var stats = new CharacterUnlockStats()
            {
                Character = offer.CharacterDef,
                Unlocked = _playerProfile.HasUnlockedCharacter(characterId)
            };

            var unlockInfo = offer.UnlockInfo;
            stats.UnlockableByIAP = unlockInfo.HasIAP;
            stats.UnlockableByCrossPromotion = unlockInfo.HasCrossPromotion;

            if (stats.UnlockableByIAP)
            {
                var productDef = unlockInfo.IAP;
                var iapProduct = _shop.GetProduct(productDef.Id);
                stats.IAPProduct = iapProduct;
                // A character counts as unlocked if either the profile records it or the shop
                // reports its product as owned.
                stats.Unlocked = stats.Unlocked || iapProduct.Owned;
            }

            if (stats.UnlockableByCrossPromotion)
            {
                stats.CrossPromotion = unlockInfo.CrossPromotion;
            }

            return stats;
        }

        private CharacterOffer GetOfferForCharacter(string characterId)
        {
			CharacterOffer offer = CharacterOffers.Empty;
            if (_charactersData.TryGetValue(characterId, out var found))
                offer = found;
            return offer;
        }

        public LotteryExtraction DoLotteryExtraction()
        {
			var min = 2;
			// Random.Range with ints excludes the maximum and starts at 2, so the first two
			// characters are never drawn. With 10 characters, the index is between 2 and 9.
			var index = UnityEngine.Random.Range(min, _allCharacters.Count);
			var character = _allCharacters[index];

            return new LotteryExtraction()
            {
				Character = character,
				IsNew = !_playerProfile.HasUnlockedCharacter(character.Id)
            };
        }

		public void LotteryUnlock(LotteryExtraction extraction)
		{
			// Coins are taken whenever the id is valid, whether or not extraction.IsNew was true.
			if(UnlockCharacter(extraction.Character.Id))
			{
				_playerProfile.Coins -= UNLOCK_COINS;		
			}
		}

        CharacterOffer GetOfferForProduct(string productId)
        {
            // Returns the first offer found in dictionary order whose IAP product id matches.
            foreach(var offer in _charactersData.Values)
            {
                if(offer.UnlockInfo.HasIAP)
                {
                    var productDef = offer.UnlockInfo.IAP;
                    if(productDef.Id.Equals(productId))
                    {
                        return offer;
                    }
                }
            }

            return CharacterOffers.Empty;
        }

		public LoterryUnlockStats GetLotteryUnlockStats()
		{
			var coins = _playerProfile.Coins;
			// RequiredCoinsForNextUnlock is 100 minus the coins held, so 30 coins gives 70 and 150
			// coins gives -50.
			return new LoterryUnlockStats()
			{
				EnoughCoinsForUnlock = coins >= UNLOCK_COINS,
				UnlockCoins = UNLOCK_COINS,
				RequiredCoinsForNextUnlock = UNLOCK_COINS - coins
			};
		}
    }
}
