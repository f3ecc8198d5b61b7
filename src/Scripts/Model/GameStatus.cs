/*
 * Plain value types for the game's score, combo, coin and timing figures, the latest character
 * event, and swipe input returned by an ISwipeSource, where HasValue marks whether a swipe is
 * present.
 */
using UnityEngine;

namespace DiscoDave
{
	public enum CharacterEvent
	{
		None,
		DaveMoved,
		DaveAtMaxHeight,
		DaveHitGround
	}

	public struct GameStatus
	{
		public long Score;
		public long PreviousScore;
		public int Combo;
		public int ComboCount;
		public float ComboValueAvg;
		public int ComboValueMax;
		public int Coins;
		public float PlayLength;
		public CharacterEvent CharacterEvent;
		public bool ConsumedRevive;
	}

	public struct Swipe
	{
		public bool HasValue;
		public Vector3 Direction;
		public int Id;
	}

	public struct BoardSwipe
	{
		public bool HasValue;
		public Vector3 Direction;
	}

	public interface ISwipeSource
	{
		Swipe Update();
	}
}
