/*
 * Plays the game's music and sound effects and controls a low-pass filter on this object. Music
 * changes go through one looping coroutine that, after an initial delay, checks every SONG_MEASURE
 * (8) seconds whether the wanted clip differs from the playing one, swapping it only then, so
 * switches land on eight-second steps. Muffling fades the cutoff between 500 Hz and 22 kHz in
 * unscaled time, so it still works while the game is paused. The remaining methods play one-shots,
 * pause or pitch the music, and report the beat phase.
 */
using System.Collections;
using UnityEngine;

namespace DiscoDave
{
	[RequireComponent(typeof(AudioSource))]
	public class DiscoAudio : MonoBehaviour
	{
		private const float CUTOFF_FREQUENCY_LOW = 500f;
		private const float CUTOFF_FREQUENCY_HIGH = 22000f;
		private const float CUTOFF_TRANSITION_TIME = 4f;
		private const float SONG_MEASURE = 8;
		private const float SONG_BEATLENGTH = 1;

		[SerializeField]
		private AudioSource _musicSource;
		[SerializeField]
		private AudioSource _sfxSource;
		[SerializeField]
		private AudioSource _scoretickSource;
		private AudioLowPassFilter _filter;
		private Coroutine _cutoffFrequencyCoroutine;
		[SerializeField]
		private AudioClip _sfxButton;
		[SerializeField]
		private AudioClip _sfxCoin;
		[SerializeField]
		private AudioClip _sfxExplosion;
		[SerializeField]
		private AudioClip _sfxPause;
		[SerializeField]
		private AudioClip _sfxHighScore;
		[SerializeField]
		private AudioClip _sfxScoreTick;
		[SerializeField]
		private AudioClip _sfxPrize;
		[SerializeField]
		private AudioClip _sfxGift;
		[SerializeField]
		private AudioClip[] _sfxStreak;
		[SerializeField]
		private AudioClip _musicMenu;
		[SerializeField]
		private AudioClip _musicMain;
		private AudioClip _currentMusic;
		private Coroutine _songMeasureCoroutine;

		private int _comboProgress;

		private void Awake()
		{
			_filter = GetComponent<AudioLowPassFilter>();
		}

		/// <summary>
		/// Clears the clip before restarting the loop, so the loop's first check after the delay
		/// sees a difference and starts the menu track.
		/// </summary>
		public void PlayMenuMusic(float delay)
		{
			if (_songMeasureCoroutine != null) {
				StopCoroutine(_songMeasureCoroutine);
			}
			_musicSource.Stop();
			_musicSource.clip = null;
			_currentMusic = _musicMenu;
			_songMeasureCoroutine = StartCoroutine(SongMeasure(delay));
		}

		public void StopMusic()
		{
			if (_songMeasureCoroutine != null) {
				StopCoroutine(_songMeasureCoroutine);
			}
			_musicSource.Stop();
			_musicSource.clip = null;
		}

		/// <summary>
		/// If the menu track is playing, only the wanted clip changes, and the running loop
		/// switches to the main track at its next eight-second check. Otherwise the loop is
		/// restarted, so the main track starts after the delay.
		/// </summary>
		public void QueueMainMusic(float delay)
		{
			_currentMusic = _musicMain;
			if (_musicSource.clip != _musicMenu) {
				if (_songMeasureCoroutine != null) {
					StopCoroutine(_songMeasureCoroutine);
				}
				_musicSource.Stop();
				_musicSource.clip = null;
				_songMeasureCoroutine = StartCoroutine(SongMeasure(delay));
			}
		}

		/// <summary>
		/// WaitForSeconds runs on scaled time, so these waits stall while Time.timeScale is 0.
		/// </summary>
		private IEnumerator SongMeasure(float delay)
		{
			yield return new WaitForSeconds(delay);
			while (true) {
				if (_currentMusic != _musicSource.clip) {
					_musicSource.clip = _currentMusic;
					_musicSource.Play();
				}
				yield return new WaitForSeconds(SONG_MEASURE);
			}
		}

		/// <summary>
		/// A new call stops any running fade, so the next fade starts from the current cutoff.
		/// </summary>
		public void SetMuffled(bool value)
		{
			float toCutoff = value ? CUTOFF_FREQUENCY_LOW : CUTOFF_FREQUENCY_HIGH;
			if (_cutoffFrequencyCoroutine != null) {
				StopCoroutine(_cutoffFrequencyCoroutine);
			}
			_cutoffFrequencyCoroutine = StartCoroutine(CutoffFrequency(toCutoff, CUTOFF_TRANSITION_TIME));
		}

		/// <summary>
		/// Sets the cutoff at once, with no fade.
		/// </summary>
		public void SetMuffled(float value)
		{
			_filter.cutoffFrequency = value;
		}

		/// <summary>
		/// Linear fade: halfway through a 4 s fade from 22000 to 500 Hz the cutoff is 11250 Hz. The
		/// end value is set exactly afterwards, because t overshoots.
		/// </summary>
		private IEnumerator CutoffFrequency(float toCutoff, float transitionTime)
		{
			float t = 0;
			float fromCutoff = _filter.cutoffFrequency;
			while (t < transitionTime) {
				t += Time.unscaledDeltaTime;
				_filter.cutoffFrequency = Mathf.Lerp(fromCutoff, toCutoff, t / transitionTime);
				yield return null;
			}
			_filter.cutoffFrequency = toCutoff;
		}

		public void PauseMusic(bool value)
		{
			if (value) {
				_musicSource.Pause();
			} else {
				_musicSource.UnPause();
			}
		}

		public void SetPitch(float value)
		{
			_musicSource.pitch = value;
		}

		public void PlayButtonSound()
		{
			_sfxSource.PlayOneShot(_sfxButton);
		}

		public void PlayOpeningGift()
		{
			_sfxSource.PlayOneShot(_sfxGift);
		}

		public void PlayCoinCollect()
		{
			_sfxSource.PlayOneShot(_sfxCoin);
		}

		public void PlayCharacterExplosion()
		{
			_sfxSource.PlayOneShot(_sfxExplosion);
		}

		public void PlayHighScore()
		{
			_sfxSource.PlayOneShot(_sfxHighScore);
		}

		/// <summary>
		/// Score ticks use their own source, so changing its pitch leaves the other effects
		/// untouched. They play at half volume.
		/// </summary>
		public void PlayScoreTick(float pitch = 1f)
		{
			_scoretickSource.pitch = pitch;
			_scoretickSource.PlayOneShot(_sfxScoreTick, 0.5f);
		}

		public void PlayPausedEffect()
		{
			_sfxSource.PlayOneShot(_sfxPause);
		}

		public void PlayWinPrize()
		{
			_sfxSource.PlayOneShot(_sfxPrize);
		}

		public void EnableFilter(bool value)
		{
			_filter.enabled = value;
		}

		/// <summary>
		/// Steps through the streak clips in order and wraps around. With three clips, successive
		/// calls play 0, 1, 2, 0 until ResetComboProgress.
		/// </summary>
		internal void PlayComboProgress()
		{
			_sfxSource.PlayOneShot(_sfxStreak[_comboProgress]);
			_comboProgress = (_comboProgress + 1) % _sfxStreak.Length;
		}

		internal void ResetComboProgress()
		{
			_comboProgress = 0;
		}

		/// <summary>
		/// Fraction of the way through the current one-second beat, from 0 up to but not including
		/// 1; a song time of 12.3 s gives 0.3. Character uses it to start its hop in phase.
		/// </summary>
		public float GetNormalizedBeatDelta()
		{
			float songPos = _musicSource.time;
			float floor = Mathf.Floor(songPos / SONG_BEATLENGTH);
			return (songPos / SONG_BEATLENGTH) - floor;
		}
	}
}
