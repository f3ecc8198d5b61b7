/*
 * Static game content: the three store products, the five playable characters, and the offers that
 * unlock two of them, one by purchase and one by cross-promotion.
 */
using System.Collections.Generic;
using System.Linq;
using FENBENOR.IAP;
using UnityEngine.Purchasing;

namespace DiscoDave
{
	public static class IAPs
	{
		public static ShopProductDef AdRemoval = new ShopProductDef { Id = "ad_removal", Type = ProductType.NonConsumable, AppleId = "com.discodave.adremoval", GoogleId = "com.discodave.adremoval" };
		public static ShopProductDef CoinMultiplier = new ShopProductDef { Id = "coin_multiplier", Type = ProductType.NonConsumable, AppleId = "com.discodave.coinmultiplier", GoogleId = "com.discodave.coinmultiplier" };
		public static ShopProductDef DiscoQueen = new ShopProductDef { Id = "character_disco_queen", Type = ProductType.NonConsumable, AppleId = "com.discodave.discoqueen", GoogleId = "com.discodave.discoqueen" };

		/// <summary>
		/// Main builds the shop's products from this array.
		/// </summary>
		public static ShopProductDef[] All = { AdRemoval, CoinMultiplier, DiscoQueen };
	}

	/// <summary>
	/// Main passes this list to GameData and CharacterUnlocker, and SceneBuilder registers a model
	/// for each PrefabPath.
	/// </summary>
	public static class GameCharacters
	{
		// The lottery draws from index 2 on.
		public static CharacterDef[] All =
		{
			new CharacterDef { Id = "dave", Name = "DAVE", Description = "The king of the disco floor.", PrefabPath = "Characters/Dave" },
			new CharacterDef { Id = "disco_queen", Name = "DISCO QUEEN", Description = "She never misses a beat.", PrefabPath = "Characters/DiscoQueen" },
			new CharacterDef { Id = "robo_dave", Name = "ROBO DAVE", Description = "Dances on batteries.", PrefabPath = "Characters/RoboDave" },
			new CharacterDef { Id = "alien_dave", Name = "ALIEN DAVE", Description = "Came for the music.", PrefabPath = "Characters/AlienDave" },
			new CharacterDef { Id = "zombie_dave", Name = "ZOMBIE DAVE", Description = "Get our other game to free him.", PrefabPath = "Characters/ZombieDave" }
		};
	}

	public static class CharacterOffers
	{
		public static CharacterOffer Empty = new CharacterOffer { CharacterDef = new CharacterDef { Id = string.Empty } };

		/// <summary>
		/// Offers are keyed by character Id, and the characters at indices 0, 2 and 3 have no
		/// entry. ToDictionary throws if two offers share an Id. Offers refer to characters by
		/// array index, so reordering GameCharacters.All changes which characters they unlock.
		/// </summary>
		public static Dictionary<string, CharacterOffer> All(string crossPromotionStoreUrl)
		{
			var offers = new[]
			{
				new CharacterOffer { CharacterDef = GameCharacters.All[1], UnlockInfo = new CharacterUnlockInfo { IAP = IAPs.DiscoQueen } },
				new CharacterOffer { CharacterDef = GameCharacters.All[4], UnlockInfo = new CharacterUnlockInfo { CrossPromotion = new CrossPromotion { StoreURL = crossPromotionStoreUrl } } }
			};
			return offers.ToDictionary(x => x.CharacterDef.Id);
		}
	}
}
