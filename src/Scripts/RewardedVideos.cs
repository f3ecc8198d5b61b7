/*
 * Reports whether a rewarded video can be offered and how many coins it pays. A video counts as
 * available only when the ad provider has one and AvailableThisTurn, which starts true, is still
 * set.
 */
using FENBENOR;

namespace DiscoDave
{
	public class RewardedVideos
	{
		private IAds _ads;
		private PlayerProfile _playerProfile;
		private int _rewardedCoins;

		public RewardedVideos(IAds ads, PlayerProfile playerProfile, int rewardedCoins)
		{
			_ads = ads;
			_playerProfile = playerProfile;
			_rewardedCoins = rewardedCoins;

			AvailableThisTurn = true;
		}

		public bool AvailableThisTurn { get; set; }

		public RewardedVideosStats Stats()
		{
			return new RewardedVideosStats
			{
				VideoAvailable = _ads.HasRewardedVideo() && AvailableThisTurn,
				RewardedCoins = _rewardedCoins
			};
		}

		/// <summary>
		/// Returns the same as Stats and changes no state.
		/// </summary>
		public RewardedVideosStats Consume()
		{
			return Stats();

		}
	}
}
