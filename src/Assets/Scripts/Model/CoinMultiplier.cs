/*
 * Turns coin rewards into a multiplied amount, with a factor of 3 once the coin multiplier product
 * is owned and 1 otherwise.
 */
using FENBENOR.IAP;
namespace DiscoDave
{
	public class CoinMultiplier
	{
		public static CoinMultiplier X3IfBought(PlayerProfile playerProfile, Shop shop)
		{
			var product = IAPs.CoinMultiplier;
			var prod = shop.GetProduct(product.Id);
			// The purchase counts if either the player profile records it or the shop reports the
			// product as owned.
			var owned = playerProfile.HasBoughtProduct(product.Id) || prod.Owned;
			return owned ? new CoinMultiplier(3) : new CoinMultiplier(1);
		}
        int _factor;
		public CoinMultiplier(int factor)
        {
            _factor = factor;
        }
        /// <summary>
        /// For example, a factor of 3 turns 20 coins into 60.
        /// </summary>
        public int MultiplyCoins(int coins)
        {
            return coins * _factor;
        }
	}
}
