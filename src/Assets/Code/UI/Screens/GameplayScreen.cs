/*
 * Runs a play session. Init wires Game's callbacks to the score, combo, coin, tutorial and
 * game-over handlers and builds a merged touch and keyboard swipe source. Update then feeds each
 * frame's swipe into the game. Pushing the screen starts a run from the GameStatus in its params.
 * On game over it logs analytics, submits the score and replaces itself with the revive screen or
 * the game-over screen. PauseGame and ResumeGame are public so the pause screen can drive the
 * game.
 */
using UnityEngine;
using UnityEngine.UI;

using FENBENOR.IAP;

namespace DiscoDave
{
    public class GameplayScreen : MonoBehaviour, FENBENOR.IScreen
    {
        [SerializeField] private LogoAnimation _logoAnimation;

        [SerializeField] private Button _pauseButton;
        [SerializeField] private Button _deathTogglerButton;

        [SerializeField] private ScoreVisuals _scoreVisuals;
        [SerializeField] private ComboVisuals _comboVisuals;

        private ISwipeSource _swipes;

        [Atlas.Dependency] private Game _game;
        [Atlas.Dependency] private FENBENOR.ScreenStack _screenStack;
        [Atlas.Dependency] private PlayerProfile _playerProfile;
        [Atlas.Dependency] private GameData _gameData;

        [Atlas.Dependency] private FENBENOR.IAP.Shop _shop;
        [Atlas.Dependency] private ITutorial _tutorial;
        [Atlas.Dependency] private FENBENOR.IAnalytics _analytics;

        [Atlas.Dependency] private DiscoAudio _audio;
        [Atlas.Dependency] private RewardedVideos _rewardedVideos;

        /// <summary>
        /// The x1 multiplier made in Init only holds until StartGame replaces it at the start of
        /// each run.
        /// </summary>
        private CoinMultiplier _coinMultiplier;
        /// <summary>
        /// Read in StartGame from PlayedTutorial, so the game-over analytics report the state at
        /// the start of the run.
        /// </summary>
        private bool _startedWithTutorial;

        public void Init()
        {
            IOC.InjectDependeciesInto(this);

            _pauseButton.onClick.AddListener(() => _screenStack.Push(Screens.Pause));

            if (_game.HasCheats)
            {
                _deathTogglerButton.onClick.AddListener(() => _game.ToggleGodMode());
                _deathTogglerButton.gameObject.SetActive(true);
            }
            else
            {
                _deathTogglerButton.gameObject.SetActive(false);
            }

            // Touch and keyboard swipes share one IdSource instance and are merged into the single
            // source that Update polls.
            var idSource = new IdSource();
            var touchSwipes = MouseSwipe.ResolutionIndependent(idSource, 0.03f);
            var keyboardSwipes = new KeyboardSwipe(idSource);

            _swipes = new MultipleSwipeSources(touchSwipes, keyboardSwipes);

            _coinMultiplier = new CoinMultiplier(1);

            // These are assignments, not event subscriptions, so this screen's handlers replace
            // any callbacks set earlier.
            _game.OnScoreUpdate = OnScoreChanged;
            _game.OnComboUpdate = OnComboChanged;
            _game.OnCoinUpdate = OnCoinUpdate;
            _game.OnCharacterEvent = OnCharacterEvent;
            _game.OnGameOver = OnGameOver;
        }

        private void OnComboChanged(GameStatus status)
        {
            _comboVisuals.UpdateVisuals(status.Combo);
        }

        private void OnScoreChanged(GameStatus status)
        {
            _scoreVisuals.UpdateUI(status.PreviousScore, status.Score);
        }

        private void OnCoinUpdate(GameStatus status)
        {
            // Each coin update is worth one coin, scaled by the current multiplier before it is
            // added to the profile.
            int coins = _coinMultiplier.MultiplyCoins(1);
            _playerProfile.AddCoins(coins);
        }

        private void OnCharacterEvent(GameStatus status)
        {
            CharacterEvent characterEvent = status.CharacterEvent;
            _tutorial.Consume(TutorialEventTranslator.Translatate(characterEvent));
        }

        private void OnGameOver(GameStatus status)
        {
            LogGameOverAnalytics(status);

            _rewardedVideos.AvailableThisTurn = true;
            _playerProfile.SubmitScore(status.Score);

            // The gameplay screen pops itself before pushing the next screen. A revive is offered
            // only when a rewarded video is available and this run has not used its revive. The
            // status is passed along so a revived run continues from it.
            _screenStack.Pop();
            if (_rewardedVideos.Stats().VideoAvailable && !status.ConsumedRevive)
            {
                _screenStack.Push(Screens.Revive, new FENBENOR.ScreenParams(status));
            }
            else
            {
                _screenStack.Push(Screens.GameOver);
            }
        }

        private void LogGameOverAnalytics(GameStatus status)
        {
            var evt = new FENBENOR.AnalyticsEvent("GameOverStats");
            evt.Add("score", status.Score);
            evt.Add("comboCount", status.ComboCount);
            evt.Add("comboValueAvg", status.ComboValueAvg);
            evt.Add("comboValueMax", status.ComboValueMax);
            evt.Add("coins", status.Coins);
            evt.Add("playLength", status.PlayLength);
            evt.Add("characterId", _playerProfile.SelectedCharacterId);
            evt.Add("tutorial", _startedWithTutorial ? 1 : 0);
            _analytics.Log(evt);
        }

        private void Update()
        {
            // The source is polled every frame whether or not there is input, and Game.Update gets
            // the result each frame. Only a swipe with a value counts as a tutorial swipe event.
            Swipe swipe = _swipes.Update();
            if (swipe.HasValue) _tutorial.Consume(TutorialEvents.UserSwiped);
            _game.Update(swipe);
        }

        private void StartGame(GameStatus status)
        {
            // The multiplier is rebuilt at every start from the profile and shop, so a purchase
            // made between runs applies to the next run.
            _coinMultiplier = CoinMultiplier.X3IfBought(_playerProfile, _shop);

            _startedWithTutorial = !_playerProfile.PlayedTutorial;

            string characterId = _playerProfile.SelectedCharacterId;
            Character character = _gameData.BuildCharacter(characterId);
            _game.Start(character, _audio, status);

            _scoreVisuals.UpdateUI(status.Score);

            _tutorial.Consume(TutorialEvents.GameStarted);
        }

        public void PauseGame()
        {
            _game.SetPaused(true);
        }

        public void ResumeGame()
        {
            _game.SetSpeed(1f, 1f);
        }

        public void AddedToStack(FENBENOR.ScreenParams paramz)
        {
            // With no params the run starts from a default GameStatus. The revive screen pushes
            // gameplay with the status saved at game over.
            GameStatus status = paramz.OrDefault<GameStatus>(default(GameStatus));

            _logoAnimation.ShowBall();
            BecameVisible();
            StartGame(status);
        }

        public void RemovedFromStack()
        {
            _logoAnimation.HideBall();
            BecameHidden();
            _scoreVisuals.CleanUp();
        }

        public void BecameHidden()
        {
            gameObject.SetActive(false);
        }

        public void BecameVisible()
        {
            gameObject.SetActive(true);
        }
    }
}
