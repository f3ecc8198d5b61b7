/*
 * Keeps the player's progress in Unity PlayerPrefs under fixed keys: tutorial and rating flags,
 * selected character, coins, last score and highscore, unlocked characters, bought products and
 * the next free gift time. Only the flag setters and Save call PlayerPrefs.Save. The other writers
 * only call the Set methods.
 */
using System;
using UnityEngine;

namespace DiscoDave
{
	public class PlayerProfile
	{
		private const string ADS_REMOVED = "AdsRemoved";
		private const string PLAYED_TUTORIAL = "PlayedTutorial";
		private const string RATED_US = "RatedUs";
		private const string SCORE = "Score";
		private const string HIGHSCORE = "Highscore";
		private const string SELECTED_CHARACTER = "SelectedCharacter";
		private const string CHARACTER_PREFIX = "Character.";
		private const string PRODUCT_PREFIX = "Product.";
		private const string COINS = "Coins";
		private const string FREE_GIFT = "FreeGift";

		/// <summary>
		/// Returned as the selected character until one has been stored.
		/// </summary>
		private string _defaultCharacterId;

		public PlayerProfile(string defaultCharacterId)
		{
			_defaultCharacterId = defaultCharacterId;
		}

		public bool PlayedTutorial
		{
			get { return PrefsHasSet(PLAYED_TUTORIAL, 1); }
			set { PrefsSet(PLAYED_TUTORIAL, value ? 1 : 0); }
		}

		public bool RatedUs
		{
			get { return PrefsHasSet(RATED_US, 1); }
			set { PrefsSet(RATED_US, value ? 1 : 0); }
		}

		public string SelectedCharacterId
		{
			get { return PlayerPrefs.GetString(SELECTED_CHARACTER, _defaultCharacterId); }
			set { PlayerPrefs.SetString(SELECTED_CHARACTER, value); }
		}

		public int Coins
		{
			// A new profile starts with 99 coins.
			get { return PlayerPrefs.GetInt(COINS, 99); }
			set { PlayerPrefs.SetInt(COINS, value); }
		}

		private bool PrefsHasSet(string key, int value)
		{
			// A flag counts as set only when its key exists and holds exactly this value, so a
			// stored 0 reads as false.
			return PlayerPrefs.HasKey(key) && PlayerPrefs.GetInt(key) == value;
		}

		private void PrefsSet(string key, int value)
		{
			PlayerPrefs.SetInt(key, value);
			PlayerPrefs.Save();
		}

		public long GetScore()
		{
			return PlayerPrefs.GetInt(SCORE, 0);
		}

		public long GetHighscore()
		{
			return PlayerPrefs.GetInt(HIGHSCORE, 0);
		}

		public void SubmitScore(long score)
		{
			// The last score is always stored, and the highscore only when strictly greater. Both
			// are written through an int cast.
			PlayerPrefs.SetInt(SCORE, (int)score);
			var currentHigh = GetHighscore();
			if (score > currentHigh)
				PlayerPrefs.SetInt(HIGHSCORE, (int)score);
		}

		public void UnlockCharacter(string characterId)
		{
			var key = CHARACTER_PREFIX + characterId;
			PlayerPrefs.SetInt(key, 1);
		}

		public bool HasUnlockedCharacter(string characterId)
		{
			var key = CHARACTER_PREFIX + characterId;
			// Only the key's presence is checked, unlike HasBoughtProduct, which requires the
			// value 1.
			return PlayerPrefs.HasKey(key);
		}

		public void AddCoins(int value)
		{
			Coins = Coins + value;
		}

		public long NextFreeGift()
		{
			// PlayerPrefs has no long setter, so ticks are kept as a string. When none is stored,
			// the current time is returned, which makes a first gift due at once.
			var todayTicks = DateTime.Now.Ticks.ToString();
			var gifTicks = PlayerPrefs.GetString(FREE_GIFT, todayTicks);
			return long.Parse(gifTicks);
		}

		public void SetNextFreeGift(long time)
		{
			var gifTicks = time.ToString();
			PlayerPrefs.SetString(FREE_GIFT, gifTicks);
		}

		public void BoughtProduct(string productId)
		{
			var key = PRODUCT_PREFIX + productId;
			PlayerPrefs.SetInt(key, 1);
		}

		public bool HasBoughtProduct(string productId)
		{
			var key = PRODUCT_PREFIX + productId;
			return PlayerPrefs.GetInt(key, 0) == 1;
		}

		public void Clear()
		{
			// Removes every PlayerPrefs key, including ones this class does not write.
			PlayerPrefs.DeleteAll();
		}

		public void Save()
		{
			PlayerPrefs.Save();
		}
	}
}
