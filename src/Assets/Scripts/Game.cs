/*
 * Runs one play session as a plain object driven by its owner. The owner calls Start with a
 * character, calls Update with each frame's swipe, and listens on the public Action callbacks.
 * Update turns a swipe into a character move, reports the top of each hop, and drains the
 * character's queued interactions into an InteractionHandler whose handlers are keyed Tile,
 * Untagged and Coin. Tile hits carry the scoring: streak matches grow the combo, a broken streak
 * cashes the combo in as its square, and landing on the character's own colour ends the run unless
 * god mode is on.
 */
using FENBENOR;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace DiscoDave
{
	public class Game
	{
		private const float TIME_RELOAD = 2.0f;

		public Action<GameStatus> OnScoreUpdate;
		public Action<GameStatus> OnComboUpdate;
		public Action<GameStatus> OnCoinUpdate;
		public Action<GameStatus> OnCharacterEvent;
		public Action<GameStatus> OnGameOver;

		private GameStatus _gameStatus;
		private bool _isPaused;
		private Board _board;
		private Character _character;
		private BoardSwipeSource _boardSwiper;
		private DiscoAudio _audio;
		private ToneChanger _toneChanger;
		private Coroutine _speedCoroutine;
		private InteractionHandler _interactionHandler;

		private float _playTimeStart;
		private Coroutines _coroutines;
		private bool _isGodMode;

		/// <summary>
		/// Registers every board material with the main camera's ToneChanger so that its fades
		/// reach the board.
		/// </summary>
		public Game(Board board, Coroutines coroutines, DiscoAudio audio, bool hasCheats)
		{
			_coroutines = coroutines;
			_gameStatus = new GameStatus();
			_boardSwiper = new BoardSwipeSource(0.0f);
			_interactionHandler = new InteractionHandler(
				new Dictionary<string, Action<GameObject>> {
					{"Tile", HandleTileInteraction},
					{"Untagged", HandleUntaggedInteraction},
					{"Coin", HandleCoinInteraction}
				});

			_board = board;
			_audio = audio;
			_toneChanger = Camera.main.GetComponent<ToneChanger>();
			_toneChanger.AddMaterials(_board.GetAllMaterials());

			HasCheats = hasCheats;
		}

		public bool HasCheats { get; private set; }


		/// <summary>
		/// Destroys the previous character object, if any, before taking the new one, and the given
		/// status replaces the old one. The play clock uses unscaled time, so pauses and slow
		/// motion still count toward play length.
		/// </summary>
		public void Start(Character character, DiscoAudio discoAudio, GameStatus status)
		{
			bool hadCharacter = _character != null;
			if (hadCharacter) {
				MonoBehaviour.Destroy(_character.gameObject);
			}

			_character = character;
			_character.Initialize(discoAudio);
			_playTimeStart = Time.unscaledTime;
			_gameStatus = status;
			_board.Initialize();
			_toneChanger.FadeOut();
			_audio.QueueMainMusic(0.0f);
		}

		public void ToggleGodMode()
		{
			_isGodMode = !_isGodMode;
		}

		/// <summary>
		/// Stops any speed fade first, so it cannot overwrite the timeScale of 0 or 1 set here.
		/// </summary>
		public void SetPaused(bool paused)
		{
			_coroutines.StopCoroutine(_speedCoroutine);
			_isPaused = paused;
			_audio.PauseMusic(paused);
			_audio.PlayPausedEffect();
			Time.timeScale = paused ? 0 : 1;
		}

		/// <summary>
		/// A target speed of 0 counts as paused, so Update ignores input at once even while the
		/// fade is still slowing time.
		/// </summary>
		public void SetSpeed(float speed, float transitionTime)
		{
			_coroutines.StopCoroutine(_speedCoroutine);
			_speedCoroutine = _coroutines.StartCoroutine(SetSpeedCoroutine(speed, transitionTime));
			_isPaused = speed == 0.0f;
			_audio.PauseMusic(speed == 0.0f);
		}

		/// <summary>
		/// Uses unscaled time because it changes timeScale itself, which may be near 0. Music pitch
		/// follows the speed.
		/// </summary>
		private IEnumerator SetSpeedCoroutine(float toSpeed, float transitionDuration)
		{
			float t = 0;
			float fromSpeed = Time.timeScale;
			float currentSpeed = fromSpeed;
			while (t < transitionDuration) {
				t += Time.unscaledDeltaTime;
				currentSpeed = Mathf.Lerp(fromSpeed, toSpeed, t / transitionDuration);
				Time.timeScale = currentSpeed;
				_audio.SetPitch(currentSpeed);
				yield return null;
			}
			Time.timeScale = toSpeed;
			_audio.SetPitch(toSpeed);
		}

		/// <summary>
		/// Nothing runs while paused or before Start has supplied a character. Moves are taken only
		/// while the character component is enabled, so none are taken after Die.
		/// </summary>
		public void Update(Swipe swipe)
		{
			if (_isPaused || _character == null) {
				return;
			}

			BoardSwipe boardSwipe = _boardSwiper.Update(swipe);
			if (_character.enabled && boardSwipe.HasValue) {
				_character.Move(boardSwipe.Direction, _board);
				_gameStatus.CharacterEvent = CharacterEvent.DaveMoved;
				OnCharacterEvent.Invoke(_gameStatus);
			}

			if (_character.IsHigh()) {
				_gameStatus.CharacterEvent = CharacterEvent.DaveAtMaxHeight;
				OnCharacterEvent.Invoke(_gameStatus);
			}

			Queue<GameObject> interactions = _character.GetInteractions();
			_interactionHandler.Handle(interactions);
		}

		public void CloseComboHint()
		{
			_board.StopColorstreakAnimation();
		}

		public float TriggerComboHint()
		{
			return _board.HighlightComboIndicator();
		}

		private void HandleCoinInteraction(GameObject other)
		{
			_audio.PlayCoinCollect();
			_board.DestroyCoin();
			_gameStatus.Coins++;
			OnCoinUpdate(_gameStatus);
		}

		/// <summary>
		/// The board decides whether the hit continues the colour streak. Otherwise, a tile whose
		/// colour differs from the character's cashes the combo in as its square (a combo of 4 adds
		/// 16) and adds it to a running sum in ComboValueAvg. A tile of the same colour instead
		/// turns that sum into an average over ComboCount, or sets it to 0 if no combo has ended.
		/// </summary>
		private void HandleTileInteraction(GameObject other)
		{
			Tile tile = other.GetComponent<Tile>();
			int boardColorIndex = tile.ColorIndex;
			int characterColorIndex = _character.BoardColorIndex;
			_gameStatus.PreviousScore = _gameStatus.Score;
			bool match = _board.UpdateHit(tile, boardColorIndex);
			if (match) {
				_audio.PlayComboProgress();
				_character.IncreaseComboRoll();
				_board.EmitStreakParticles();
				_gameStatus.Combo++;
			} else {
				_audio.ResetComboProgress();
				_character.DecreaseComboRoll();
				if (boardColorIndex != characterColorIndex) {
					_gameStatus.ComboCount++;
					_gameStatus.Score += _gameStatus.Combo * _gameStatus.Combo;
					if (_gameStatus.Combo > _gameStatus.ComboValueMax) {
						_gameStatus.ComboValueMax = _gameStatus.Combo;
					}
					_gameStatus.ComboValueAvg += _gameStatus.Combo;
				} else if (_gameStatus.ComboCount == 0) {
					_gameStatus.ComboValueAvg = 0;
				} else {
					_gameStatus.ComboValueAvg /= _gameStatus.ComboCount;
				}
				_gameStatus.Combo = 0;
			}

			// Landing on the character's own colour ends the run. Play length is recorded, the
			// character is stopped, time returns to normal over 0.25 s, and game over is reported
			// TIME_RELOAD (2) seconds later. Returning here skips the repaint, the coin and the
			// landing point.
			if (boardColorIndex == characterColorIndex && !_isGodMode) {
				_gameStatus.PlayLength = Time.unscaledTime - _playTimeStart;
				_gameStatus.Combo = 0;
				_character.ResetComboRoll();
				_character.Die();
				_audio.PlayCharacterExplosion();
				_toneChanger.FadeIn();
				SetSpeed(1.0f, 0.25f);
				_board.DestroyCoin();
				_board.EmitSparkles(100, _character.transform.position, Color.white);
				_coroutines.StartCoroutine(WaitALittleThenNotifyGameOver(TIME_RELOAD));
				_audio.StopMusic();

				OnComboUpdate(_gameStatus);
				return;
			}

			// A survived landing gives the character the tile's colour with the board's combo
			// texture, places a coin, repaints the tile and adds one point. A combo of 3 cashed in
			// on this hit therefore adds 9 + 1 = 10. OnScoreUpdate fires when the score differs
			// from its value at the start of this hit.
			_character.ChangeColor(boardColorIndex, _board.GetComboColorIndex(), Color.white);
			_board.PlaceCoin(tile);
			_board.Repaint(tile);
			_gameStatus.CharacterEvent = CharacterEvent.DaveHitGround;
			OnCharacterEvent.Invoke(_gameStatus);
			_gameStatus.Score++;
			if (_gameStatus.PreviousScore != _gameStatus.Score) {
				OnScoreUpdate(_gameStatus);
			}
			OnComboUpdate(_gameStatus);
		}

		private void HandleUntaggedInteraction(GameObject other)
		{
		}

		/// <summary>
		/// The delay runs on scaled time, so it stretches while the speed fade back to 1 is still
		/// under way.
		/// </summary>
		private IEnumerator WaitALittleThenNotifyGameOver(float delay)
		{
			yield return new WaitForSeconds(delay);
			OnGameOver(_gameStatus);
		}

		public Vector3 GetCharacterPosition()
		{
			return _character.transform.position;
		}
	}
}
