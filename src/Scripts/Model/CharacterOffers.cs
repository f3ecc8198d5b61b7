/*
 * Plain data holders for the character shop: a character's definition, how it can be unlocked
 * (through an IAP product or a cross-promotion store URL), per-character unlock state, coin
 * progress toward the next unlock, rewarded video availability and scroll layout values; only
 * CharacterUnlockInfo computes anything.
 */
using FENBENOR.IAP;

namespace DiscoDave
{
	public class CharacterDef
	{
		public string Id { get; set; }
		public string Name { get; set; }
		public string Description { get; set; }
		public string PrefabPath { get; set; }
	}

	public struct CrossPromotion
	{
		public string StoreURL { get; set; }
	}

	public struct CharacterUnlockInfo
	{
		/// <summary>
		/// True whenever a ShopProductDef is set; a default struct has none.
		/// </summary>
		public bool HasIAP { get { return IAP != null; } }
		public ShopProductDef IAP { get; set; }
		/// <summary>
		/// A default CrossPromotion has a null StoreURL, so an unset promotion reads as absent.
		/// </summary>
		public bool HasCrossPromotion { get { return CrossPromotion.StoreURL != null; } }
		public CrossPromotion CrossPromotion { get; set; }
	}

	public struct CharacterOffer
	{
		public CharacterDef CharacterDef { get; set; }
		public CharacterUnlockInfo UnlockInfo { get; set; }
	}

	public struct CharacterUnlockStats
	{
		public CharacterDef Character { get; set; }
		public bool Unlocked { get; set; }
		public bool UnlockableByIAP { get; set; }
		public bool UnlockableByCrossPromotion { get; set; }
		public ShopProduct IAPProduct { get; set; }
		public CrossPromotion CrossPromotion { get; set; }
	}

	public struct LoterryUnlockStats
	{
		public bool EnoughCoinsForUnlock { get; set; }
		public int UnlockCoins { get; set; }
		public int RequiredCoinsForNextUnlock { get; set; }
	}

	public struct RewardedVideosStats
	{
		public bool VideoAvailable { get; set; }
		public int RewardedCoins { get; set; }
	}

	public struct ScrollLayoutParams
	{
		public float ItemSpacing { get; set; }
		public float ItemNormalScale { get; set; }
		public float ItemSnappedScale { get; set; }
	}
}
