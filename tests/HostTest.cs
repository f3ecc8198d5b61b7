/*
 * Base class for the end-to-end tests. Its constructor resets the process-wide engine state:
 * scene, time scale, platform, purchase approval, data folder and language. Dispose tears the
 * scene down and restores the console, and the assembly attribute runs tests one at a time because
 * this state is shared. Start boots the host and wraps the game's combo callback so that each
 * landing is counted and its status kept. Land, LandAgain, Streak and Die then move Dave by key or
 * swipe, track his tile themselves and run frames until that callback fires. Start must come
 * before Play, and Play before Land, because Play resets the tracked tile.
 */
using System;
using System.IO;
using System.Linq;
using Atlas;
using DiscoDave;
using Example;
using FENBENOR;
using SmartLocalization;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DiscoDave.Tests
{
    // Each test gets a new scene, a new data folder, and the console captured.
    public abstract class HostTest : IDisposable
    {
        /// <summary>
        /// The console writer that was in place before the test redirected it; Dispose puts it
        /// back.
        /// </summary>
        private readonly TextWriter _console = Console.Out;
        /// <summary>
        /// Counted by the wrapped combo callback set in Start; LandAgain compares it before and
        /// after to know Dave has landed, and _lastLanding keeps the status of the latest landing.
        /// </summary>
        private int _landings;
        private GameStatus _lastLanding;
        /// <summary>
        /// Dave's tile as the tests track it, not read from the game: Play sets it and each Land
        /// moves it one step, so Paint can target the tile he is about to land on.
        /// </summary>
        private int _line;
        private int _column;

        /// <summary>
        /// Everything written to the console during the test, so tests can look for lines the game
        /// or its plug-ins print.
        /// </summary>
        protected readonly StringWriter Log = new StringWriter();

        /// <summary>
        /// Inject fills its fields from what the host has bound, and Bound&lt;T&gt; reads them
        /// back, so only Game and ITutorial can be asked for.
        /// </summary>
        private class Bindings
        {
            [Atlas.Dependency] public Game Game;
            [Atlas.Dependency] public ITutorial Tutorial;
        }

        protected HostTest()
        {
            // Redirected first, so output from the rest of the setup is captured too.
            Console.SetOut(Log);
            Engine.DestroyScene();
            // Reset because pausing sets the time scale to 0 and the value is process-wide.
            Time.timeScale = 1f;
            Application.platform = RuntimePlatform.LinuxPlayer;
            // Purchases start declined; tests that buy something approve them first.
            UnityPurchasing.ApprovePurchasesForTests(false);
            // A fresh folder for each test, so no saved best, coins or purchases carry over
            // between tests.
            Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "discodave-tests", Guid.NewGuid().ToString("N"));
            // The language manager is a static singleton, so a test that switched language would
            // otherwise leave it switched for the next test.
            LanguageManager.Instance.ChangeLanguage("en-US");
        }

        public void Dispose()
        {
            Engine.DestroyScene();
            Console.SetOut(_console);
        }

        /// <summary>
        /// A new object on each read, yet what one records is seen by the next (SubmitScore(12),
        /// then the menu shows 12), so its state lives in the data folder.
        /// </summary>
        protected static PlayerProfile Profile => new PlayerProfile("dave");

        /// <summary>
        /// Single throws unless the scene holds exactly one, so this is only usable after Start.
        /// </summary>
        protected static Board Board => Resources.FindObjectsOfTypeAll<Board>().Single();

        protected static Character Dave => Resources.FindObjectsOfTypeAll<Character>().Single();

        protected static string Top => Host.Stack().Top().Id.ToString();

        protected static T Bound<T>()
        {
            var bound = new Bindings();
            bound.Inject();
            // Picks the field whose type is exactly T; any other T makes Single throw.
            return (T)typeof(Bindings).GetFields().Single(f => f.FieldType == typeof(T)).GetValue(bound);
        }

        protected void Start(bool playedTutorial = true, RuntimePlatform platform = RuntimePlatform.Android)
        {
            // Written before the host starts, so the menu it opens reflects it.
            Profile.PlayedTutorial = playedTutorial;
            Host.Start(platform);
            var game = Bound<Game>();
            // The game's own handler is kept and still called, so counting landings does not
            // change play.
            var onLanding = game.OnComboUpdate;
            game.OnComboUpdate = status =>
            {
                _landings++;
                _lastLanding = status;
                onLanding(status);
            };
        }

        // Runs the host's commands, then gives what it prints.
        protected static string Do(params string[] commands)
        {
            foreach (var command in commands)
            {
                Host.Execute(command);
            }
            return Host.Describe();
        }

        // Runs a command that starts a game: Dave enters on line 1, left of the board.
        protected void Play(string command = "call MainMenuScreen.PlayButtonHandler")
        {
            Do(command);
            // Set after the command runs; nothing here waits for Dave to land.
            _line = 1;
            _column = -1;
        }

        protected static void Paint(int line, int column, int colorIndex)
        {
            Board.GetTileObject(line, column).GetComponent<Tile>().SetColor(colorIndex, Color.white);
        }

        // Moves Dave one tile by that arrow key, or by a swipe ("swipe up"), the tile painted in that colour
        // when given, and runs frames until he lands.
        protected GameStatus Land(string move, int color = -1)
        {
            // "swipe up" becomes "up"; a plain key stays as it is.
            string key = move.Replace("swipe ", "");
            // For "up", up=1 and right=0; a word other than the four arrow names moves nothing.
            int up = key == "up" ? 1 : key == "down" ? -1 : 0;
            int right = key == "right" ? 1 : key == "left" ? -1 : 0;
            // The target tile is painted before the move, so the landing meets that colour.
            if (color >= 0)
            {
                Paint(_line + up, _column + right, color);
            }
            _line += up;
            _column += right;
            // A swipe is sent as offsets of 200: "swipe up" gives "swipe 0 200" and "swipe left"
            // gives "swipe -200 0".
            return LandAgain(key == move ? key : $"swipe {right * 200} {up * 200}");
        }

        protected GameStatus LandAgain(string key = null)
        {
            int before = _landings;
            // With no key, only frames run; Die uses this when Dave lands again on his own tile.
            if (key != null)
            {
                Host.Execute(key);
            }
            // Stops at the first landing counted, or after 60 frames.
            for (int i = 0; i < 60 && _landings == before; i++)
            {
                Engine.Frame(Host.FRAME);
            }
            Assert.True(_landings > before, "Dave did not land");
            return _lastLanding;
        }

        // A streak of landings on the combo colour, then a landing that cashes it.
        protected GameStatus Streak(params string[] keys)
        {
            // Every key but the last lands on the combo colour, read afresh before each step
            // because a hit changes it.
            for (int i = 0; i < keys.Length - 1; i++)
            {
                Land(keys[i], Board.GetComboColorIndex());
            }
            // For the last tile, the lowest of colours 0 to 3 that is neither the combo colour nor
            // Dave's own, so the landing ends the streak without killing him; with combo 2 and
            // Dave 0 this gives 1.
            int other = Enumerable.Range(0, 4).First(c => c != Board.GetComboColorIndex() && c != Dave.BoardColorIndex);
            return Land(keys[keys.Length - 1], other);
        }

        // Dave lands again on his tile, painted in his own colour; the game over follows.
        protected void Die()
        {
            // Painting Dave's own colour under him is what makes the next landing fatal.
            Paint(_line, _column, Dave.BoardColorIndex);
            LandAgain();
            // Gives the game over time to follow.
            Do("wait 2.1");
        }

        protected void PlayAndDie()
        {
            Play();
            // One hit, so the game ends with a score of 1.
            Land("right", Board.GetComboColorIndex());
            Die();
        }

        protected static void StepUntil(Func<bool> condition)
        {
            // Checks before each of up to 300 frames; the final assert fails if the condition
            // still does not hold.
            for (int i = 0; i < 300 && !condition(); i++)
            {
                Engine.Frame(Host.FRAME);
            }
            Assert.True(condition());
        }
    }
}
