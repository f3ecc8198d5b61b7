/*
 * Shows the score in a Text and counts the shown number up by one each frame towards the held
 * score. Small gains are added to the held score at once. A larger gain adds 1 at once and sends
 * the rest as a floating "+N" label that flies from the character's screen position to the score
 * text and is only added to the score on arrival. CleanUp stops the flights, so bonuses still in
 * the air are never added.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Atlas;

namespace DiscoDave
{
    [RequireComponent(typeof(Text))]
    [RequireComponent(typeof(RectTransform))]
    public class ScoreVisuals : MonoBehaviour
    {
        const float SPEED_BONUSTEXT = 3f;
        const float TIME_SCORESCROLL = 0.5f;

        [SerializeField]
        private AnimationCurve _bonusCurve;
        [SerializeField]
        private Text _bonusText;
        /// <summary>
        /// The score the display is counting towards, while _displayedScore is the number currently
        /// shown and is always moved towards it one step at a time.
        /// </summary>
        private long _score;
        private float _displayedScore;
        private Transform _t;
        private RectTransform _rt;
        private Text _scoreText;
        private List<GameObject> _bonusObjects;

        [Dependency]
        private Game _game;

        void Awake()
        {
            // Dependencies are injected before anything else, which fills the _game field tagged
            // Dependency.
            this.Inject();
            _t = transform;
            _rt = GetComponent<RectTransform>();
            _scoreText = GetComponent<Text>();
            _bonusObjects = new List<GameObject>();
        }

        public void CleanUp()
        {
            StopAllCoroutines();
            foreach (var go in _bonusObjects)
            {
                Destroy(go);
            }
            _bonusObjects.Clear();
        }

        /// <summary>
        /// Sets the score without animation, so the shown number jumps straight to it.
        /// </summary>
        public void UpdateUI(long score)
        {
            _score = score;
            _displayedScore = score;
            _scoreText.text = score.ToString();
        }

        /// <summary>
        /// A drop in score is shown at once. For example, going from 10 to 15 while active adds 1
        /// now and starts a flight carrying 4. A gain of exactly 1, or any gain while the component
        /// is inactive, is added at once without a label.
        /// </summary>
        public void UpdateUI(long oldScore, long newScore)
        {
            if (newScore < oldScore)
            {
                _score = newScore;
                _displayedScore = newScore;
                _scoreText.text = newScore.ToString();
            }
            else if (isActiveAndEnabled && newScore - oldScore > 1)
            {
                // _score is changed by the difference rather than set to newScore, so the held
                // score depends on the earlier calls and on flights still in the air.
                _score += 1;
                StartCoroutine(AnimateBonusCoroutine(newScore - oldScore - 1));
            }
            else
            {
                _score += newScore - oldScore;
            }
        }

        /// <summary>
        /// The label pulses up to 1 + 0.1 * min(bonus, 7) scale and back over two 0.5-second yoyo
        /// loops, so a bonus of 4 peaks at 1.4. It travels for about one second, with x following
        /// _bonusCurve and y moving linearly.
        /// </summary>
        IEnumerator AnimateBonusCoroutine(long bonus)
        {
            //instancies new bonus text and adds it to the relevant objects list
            var newBonus = Instantiate(_bonusText.gameObject);
            _bonusObjects.Add(newBonus);
            newBonus.transform.SetParent(_t, false);

            //starting and ending positions

            var charPos = _game.GetCharacterPosition();
            // The character's world position is turned into a screen point with the main camera
            // and then into a local point in this text's rectangle. The null camera in the second
            // step assumes an overlay canvas.
            var screenPos = RectTransformUtility.WorldToScreenPoint(Camera.main, charPos);
            Vector2 anchoredPos;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(_rt, screenPos, null, out anchoredPos);

            var newBonusRT = newBonus.GetComponent<RectTransform>();
            newBonusRT.anchoredPosition = anchoredPos;

            //zoom in/out animation loop
            newBonusRT.DOScale((1f + 0.1f * Mathf.Clamp(bonus, 0f, 7f)) * Vector2.one, TIME_SCORESCROLL).SetLoops(2, LoopType.Yoyo);

            //text change
            newBonus.GetComponent<Text>().text = string.Format("+{0}", bonus);

            //travel animation loop

            float t = 0f;
            var fromPos = newBonusRT.anchoredPosition;
            var toPos = _rt.anchoredPosition;

            while (t < 1f)
            {
                t += Time.deltaTime;
                newBonusRT.anchoredPosition = new Vector2(fromPos.x + (toPos.x - fromPos.x) * _bonusCurve.Evaluate(t), fromPos.y + (toPos.y - fromPos.y) * t);
                yield return null;
            }

            _bonusObjects.Remove(newBonusRT.gameObject);
            Destroy(newBonusRT.gameObject);

            //scoreText knows of new score
            _score += bonus;
        }

        void Update()
        {
            if (_displayedScore < _score)
            {
                // The count rises by one per frame, so a large jump takes that many frames to
                // show.
                _displayedScore++;
                _scoreText.text = _displayedScore.ToString("F0");
            }
        }
    }
}
