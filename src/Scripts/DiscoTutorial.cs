/*
 * Runs the first-play tutorial as a fixed list of steps. Each step pairs a tutorial event with an
 * action. The action pushes or pops a tutorial screen and changes game speed, or does nothing. The
 * steps are handed to an EventedTutorial, and every incoming event is passed on to it through
 * Consume. A GameStarted event that arrives after the tutorial has begun but before it has
 * finished replaces it with a fresh run built from the same steps. The last step marks the profile
 * as having played the tutorial.
 */
using FENBENOR;
using System;
using System.Collections.Generic;

namespace DiscoDave
{
	public class DiscoTutorial : ITutorial
	{
		private Game _game;
		private Coroutines _coroutines;
		private ScreenStack _screenStack;
		private PlayerProfile _playerProfile;

		/// <summary>
		/// Replaced in Consume whenever a run is restarted.
		/// </summary>
		private EventedTutorial _eventedTutorial;

		public DiscoTutorial(Game game, PlayerProfile playerProfile, ScreenStack screenStack, Coroutines coroutines)
		{
			_game = game;
			_playerProfile = playerProfile;
			_screenStack = screenStack;
			_coroutines = coroutines;
			_eventedTutorial = new EventedTutorial(TutorialSteps());
		}

		/// <summary>
		/// This is an iterator, so each call builds a new set of steps, and Consume relies on that
		/// to restart. Three steps wait on DaveAtMaxHeight and three on UserSwiped, so those steps
		/// differ only by their position in the order yielded here.
		/// </summary>
		private IEnumerable<TutorialStep> TutorialSteps()
		{
			Action doNothing = () => { };
			TutorialStep GameStarted = new TutorialStep(TutorialEvents.GameStarted, ShowScreen(Screens.TutorialControls, false));
			TutorialStep PlayerMoved = new TutorialStep(TutorialEvents.DaveMoved, PopScreen(true));
			TutorialStep GameStopped = new TutorialStep(TutorialEvents.DaveHitGround, doNothing);
			TutorialStep PlayerJumping = new TutorialStep(TutorialEvents.DaveAtMaxHeight, ShowScreen(Screens.TutorialRules, true));
			TutorialStep ColorTimeout = new TutorialStep(TutorialEvents.TutorialColorTimeout, doNothing);
			TutorialStep ColorDead = new TutorialStep(TutorialEvents.UserSwiped, PopScreen(true));
			TutorialStep ComboJump = new TutorialStep(TutorialEvents.DaveAtMaxHeight, ShowCombos);
			TutorialStep ComboTimeout = new TutorialStep(TutorialEvents.TutorialComboTimeout, doNothing);
			TutorialStep ComboDead = new TutorialStep(TutorialEvents.UserSwiped, CloseCombos);
			TutorialStep SecondPlayerJump = new TutorialStep(TutorialEvents.DaveAtMaxHeight, doNothing);
			TutorialStep SecondDead = new TutorialStep(TutorialEvents.UserSwiped, () =>
			{
				_playerProfile.PlayedTutorial = true;
			});

			yield return GameStarted;
			yield return PlayerMoved;
			yield return GameStopped;
			yield return PlayerJumping;
			yield return ColorTimeout;
			yield return ColorDead;
			yield return ComboJump;
			yield return ComboTimeout;
			yield return ComboDead;
			yield return SecondPlayerJump;
			yield return SecondDead;
		}

		/// <summary>
		/// Builds the action without running it. A pauseGame of true sets speed 0, and false sets
		/// speed 1.
		/// </summary>
		private Action ShowScreen(ScreenId id, bool pauseGame)
		{
			return () =>
			{
				_screenStack.Push(id, new ScreenParams());
				_game.SetSpeed(pauseGame ? 0 : 1, 0.5f);
			};
		}

		private Action PopScreen(bool unpauseGame)
		{
			return () =>
			{
				_screenStack.Pop();
				_game.SetSpeed(unpauseGame ? 1 : 0, 0.5f);
			};
		}

		private void ShowCombos()
		{
			_screenStack.Push(Screens.TutorialCombos, new ScreenParams());
			_game.SetSpeed(0, 0.5f);
			_game.TriggerComboHint();
		}

		private void CloseCombos()
		{
			_screenStack.Pop();
			_game.SetSpeed(1, 0.5f);
			_game.CloseComboHint();
		}

		public void Consume(TutorialEvent evnt)
		{
			var tutorialNotFinished = _eventedTutorial.Count < _eventedTutorial.Length;
			var tutorialStarted = _eventedTutorial.Count > 0;
			// With Count at 0 (not begun) or equal to Length, the event goes to the existing
			// tutorial unchanged.
			if (tutorialNotFinished && tutorialStarted && evnt.Equals(TutorialEvents.GameStarted))
				_eventedTutorial = new EventedTutorial(TutorialSteps());

			_eventedTutorial.Consume(evnt);
		}
	}
}
