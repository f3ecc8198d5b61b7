/*
 * Decides whether to show a rate prompt and records that the player chose to rate before
 * redirecting.
 */
using FENBENOR;

namespace DiscoDave
{
    public class DiscoRateUs
    {
        RateUs _rate;
        private PlayerProfile _playerProfile;
		private int _minimumHighscoreForShow;
        public DiscoRateUs(RateUs rate, PlayerProfile playerProfile, int minimumHighscoreForShow)
        {
            _rate = rate;
            _playerProfile = playerProfile;
			_minimumHighscoreForShow = minimumHighscoreForShow;
        }

        /// <summary>
        /// Returns true only when the player has not rated yet, the highscore has reached the
        /// minimum, and the current score is at least the highscore. For example, with a minimum of
        /// 50 and a highscore of 80, a score of 80 gives true and a score of 60 gives false.
        /// </summary>
        public bool CanRateUs()
        {
            var notRated = !_playerProfile.RatedUs;
            var highEnoughScore = _playerProfile.GetHighscore() >= _minimumHighscoreForShow;
            var noHighscoreBeaten = _playerProfile.GetScore() >= _playerProfile.GetHighscore();

            return notRated && highEnoughScore && noHighscoreBeaten;
        }

        public void HandleWantToRatedUs()
        {
            // The flag is set before the redirect, so CanRateUs returns false from then on.
            _playerProfile.RatedUs = true;
            _rate.Redirect();
        }
    }
}
