using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

namespace DiscoDave {

    /// <summary>
    /// Vertical stack of StackableBanner instances centred in this RectTransform. Banners stay
    /// hidden until ShowBanners is called.
    /// </summary>
    [RequireComponent(typeof(RectTransform))]
    public class BannerStack : MonoBehaviour {

        [SerializeField]
        private StackableBanner _bannerPrefab;

        // The spacing between stacked banners.
        [SerializeField]
        private int _spacing;

        [SerializeField]
        private int _maxBanners = 3;

        [SerializeField]
        private float _animDuration = 0.3f;

        [SerializeField]
        private float _animDelay = 0.1f;

        private RectTransform _rectTransform;
        private List<StackableBanner> _banners = new List<StackableBanner>();

        private void Awake() {
            _rectTransform = GetComponent<RectTransform>();
        }

        /// <summary> Pushes a new StackableBanner with given params onto the stack, the first text param is always present. </summary>
        public void AddBanner(string text) {
            InnerAddBanner(text, icon: null, iconText: null, callback: null);
        }

        /// <summary> Pushes a new StackableBanner with given params onto the stack, first two are required. </summary>
        public void AddBanner(string text, Sprite buttonIcon, Action<StackableBanner> buttonAction) {
            InnerAddBanner(text, buttonIcon, null, buttonAction);
        }

        /// <summary> Pushes a new StackableBanner with given params onto the stack, the first text param is always present. </summary>
        public void AddBanner(string text, string buttonText, Action<StackableBanner> buttonAction) {
            InnerAddBanner(text, null, buttonText, buttonAction);
        }

        /// <summary> Pushes a new StackableBanner with given params onto the stack, all is replaced with defaults if needed. </summary>
        private void InnerAddBanner(string text, Sprite icon, string iconText, Action<StackableBanner> callback) {
            // The cap drops extra banners with a warning. They are not queued for later.
            if (_banners.Count >= _maxBanners) {
                Debug.LogWarning("Trying to add to many banners, limit is: " + _maxBanners);
                return;
            }

            var bannerInstance = Instantiate(_bannerPrefab);
            bannerInstance.SetParams(text, icon, iconText, callback);
            bannerInstance.transform.SetParent(this.transform, false);
            // Kept inactive so several banners can be added, laid out, and then revealed together
            // by ShowBanners.
            bannerInstance.gameObject.SetActive(false);
            _banners.Add(bannerInstance);
            // The whole stack is laid out again on every add, because the centring margin depends
            // on the total height.
            LayoutBanners();
        }

        /// <summary> Calculates banner positions and spaces the stack inside parent. </summary>
        private void LayoutBanners() {
            var position = new Vector2(0, 0);
            float parentHeight = _rectTransform.rect.height;
            float parentWidth = _rectTransform.rect.width;
            float stackHeight = GetBannersHeight();
            // Example: parent 600, two banners 100 high, spacing 20 gives a stack of 220 and a
            // margin of 190. Centres land at 240 and 360.
            float marginHeight = (parentHeight - stackHeight) / 2;

            position.x = 0;
            position.y += marginHeight;
            for (int i = 0; i < _banners.Count; i++) {
                var item = _banners[i];
                var rect = item.GetComponent<RectTransform>();
                // Spacing goes only between banners, matching the (Count - 1) gaps counted in
                // GetBannersHeight.
                position.y += i > 0 ? _spacing : 0;
                // anchoredPosition is the banner centre, so half the height is added before
                // placing and half after.
                position.y += rect.rect.height / 2;
                rect.anchoredPosition = position;
                position.y += rect.rect.height / 2;
            }
        }

        private float GetBannersHeight() {
            float height = 0;
            for (int i = 0; i < _banners.Count; i++) {
                height += _banners[i].GetComponent<RectTransform>().rect.height;
            }
            // With zero banners (Count - 1) * spacing is negative; Max keeps the height at 0.
            height += Mathf.Max(0, (_banners.Count - 1) * _spacing);
            return height;
        }

        /// <summary> Removes StackableBanner from the stack. </summary>
        private void RemoveBanner(StackableBanner banner) {
            if (banner != null) {
                _banners.Remove(banner);
                Destroy(banner.gameObject);
            }
        }

        /// <summary> Animates banner showing sequence on framerate or with SlideIn transition. </summary>
        public void ShowBanners(bool animateSlide) {
            for (int i = 0; i < _banners.Count; i++) {
                var banner = _banners[i];
                var rect = banner.GetComponent<RectTransform>();
                // The laid-out position is captured before the offset below, so the slide ends
                // where LayoutBanners put it.
                var target = new Vector2(rect.anchoredPosition.x, rect.anchoredPosition.y);
                rect.gameObject.SetActive(true);
                if (animateSlide) {
                    // Starts one banner width to the left. Each later banner is delayed by another
                    // _animDelay.
                    rect.anchoredPosition -= new Vector2(rect.rect.width, 0);
                    rect.DOAnchorPosX(target.x, _animDuration).SetDelay(i * _animDelay);
                }
            }
        }

        public float ShowBannersAnimDuration() {
            // Example: 3 banners, delay 0.1, duration 0.3 gives 0.5 seconds until the last slide
            // ends.
            return (_banners.Count - 1) * _animDelay + _animDuration;
        }

        /// <summary> Clears the stack, destroys all banners. </summary>
        public void Clear() {
            foreach (var banner in _banners) {
                Destroy(banner.gameObject);
            }
            _banners.Clear();
        }
    }
}
