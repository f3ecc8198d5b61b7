/*
 * Tracks when the next free coin gift is due and how many coins it holds. The due time lives in
 * the player profile as ticks. The coin amount is rolled on construction and again on each
 * consume, so repeated status checks show the same amount.
 */
using System;
using UnityEngine;

namespace DiscoDave
{
	public struct FreeGiftStatus
	{
		public bool Available { get; set; }
		public TimeSpan UntilAvailable { get; set; }
		public int Coins { get; set; }
	}

	public class FreeGifter
	{
		private int _minCoins;
		private int _maxCoins;
		private int _giftCoins;
		private TimeSpan _interval;
		private PlayerProfile _playerProfile;

		public FreeGifter(PlayerProfile playerProfile, TimeSpan interval, int minCoins, int maxCoins)
		{
			_minCoins = minCoins;
			_maxCoins = maxCoins;
			_interval = interval;
			_playerProfile = playerProfile;

			_giftCoins = RandomCoins();
		}

		/// <summary>
		/// Random.Range with int arguments excludes the max, so the +1 makes max/10 reachable. A
		/// min of 25 and a max of 100 give 20 to 100 in steps of 10.
		/// </summary>
		private int RandomCoins()
		{
			var coins10s = UnityEngine.Random.Range(_minCoins / 10, _maxCoins / 10 + 1);

			return coins10s * 10;
		}

		public FreeGiftStatus GetGiftStatus()
		{
			var nextFreeGift = new DateTime(_playerProfile.NextFreeGift());
			var now = DateTime.Now;

			var availableNow = now >= nextFreeGift;
			var untilNextGit = nextFreeGift - now;

			return new FreeGiftStatus
			{
				Available = availableNow,
				UntilAvailable = untilNextGit,
				Coins = _giftCoins
			};
		}

		public FreeGiftStatus ConsumeFreeGift()
		{
			var status = GetGiftStatus();

			// Status is read before rescheduling, so the caller gets the gift's coins and
			// availability as they were before this consume.
			ScheduleNextGift();

			return status;
		}

		private void ScheduleNextGift()
		{
			var now = DateTime.Now;
			var nextGift = now + _interval;

			_playerProfile.SetNextFreeGift(nextGift.Ticks);
			_giftCoins = RandomCoins();
		}
	}
}
