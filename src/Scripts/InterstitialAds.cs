/*
 * Shows an interstitial ad on every skips-th request, unless the player bought ad removal or no
 * interstitial is ready.
 */
using FENBENOR;

namespace DiscoDave
{
	public class InterstitialAds
	{
		private IAds _ads;
		private int _skips;
		private int _show_interstitial_calls;
		private PlayerProfile _playerProfile;

		public InterstitialAds(IAds ads, PlayerProfile playerProfile, int skips)
		{
			_ads = ads;
			_skips = skips;
			_playerProfile = playerProfile;
			_show_interstitial_calls = 0;
		}

		public void ShowInterstitial()
		{
			var hasBought = _playerProfile.HasBoughtProduct(IAPs.AdRemoval.Id);
			// The counter advances on every call, even ones that show nothing. With skips 3, calls
			// 3, 6 and 9 can show an ad. Skips must be nonzero for the modulo.
			var counted = ++_show_interstitial_calls;
			var readyForAd = counted % _skips == 0;
			var hasInterstitial = _ads.HasInterstitial();
			if (!hasBought && hasInterstitial && readyForAd)
			{
				_ads.ShowInterstitial();
			}
		}
	}
}
