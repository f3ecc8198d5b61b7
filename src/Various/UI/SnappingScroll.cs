/*
 * Turns a horizontal ScrollRect into a carousel that settles on one item. Items are placed in a
 * row, evenly spaced from the middle of the viewport, and each frame they scale up as they near
 * the centre. Drag callbacks move a small state machine to Dragging and then to Gliding. Once
 * velocity drops below a threshold, the scroll is stopped and the content eases until the nearest
 * item sits at the centre. OnItemFocus fires whenever the nearest index changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace DiscoDave {

    public struct ScrollState {
        public bool Snapped { get; set; }
        public int SnappedItemIndex { get; set; }
    }

    [Serializable]
    public class ScrollFocusEvent : UnityEvent<int> {}

    [RequireComponent(typeof(ScrollRect))]
    public class SnappingScroll : MonoBehaviour, IBeginDragHandler, IEndDragHandler {
        /// <summary>
        /// None holds until the first drag. Gliding lets the ScrollRect's inertia run, and Snapping
        /// keeps easing toward the chosen item until the next drag begins.
        /// </summary>
        private enum State { None, Dragging, Gliding, Snapping }

        public GameObject[] _items;

        private ScrollRect _scrollRect;
        private RectTransform _content;
        private RectTransform _scrollRectTransform;
        /// <summary>
        /// Content x offset that centres the snapped item. It is recomputed each time gliding ends.
        /// </summary>
        private float _scrollSnappedOffset;
        private int _scrollSnappedItemIndex;

        // Event Fields
        private int _focusedItemIndex;
        /// <summary>
        /// Starts at -1, so with at least one item the first Update fires OnItemFocus.
        /// </summary>
        private int _lastFocusedItemIndex;

        // Settings
        public float _snapAtVelocity = 50.0f;
        public float _itemSpacing = 125.0f;
        public float _itemNormalScale = 100.0f;
        public float _itemSnappedScale = 300.0f;
        /// <summary>
        /// Fraction of the viewport width. An item farther than this from the centre stays at
        /// normal scale.
        /// </summary>
        public float _itemSnapProximity = 0.2f;

        // Private Fields
        private State _state;

        [SerializeField]
        public ScrollFocusEvent OnItemFocus = new ScrollFocusEvent();

        private void Awake() {
            _scrollRect = GetComponent<ScrollRect>();
            _scrollRectTransform = _scrollRect.GetComponent<RectTransform>();
            _content = _scrollRect.content;
            _state = State.None;
            _focusedItemIndex = -1;
            _lastFocusedItemIndex = -1;
            // Guards against no items being assigned in the inspector.
            _items = _items == null ? Enumerable.Empty<GameObject>().ToArray() : _items;
        }
            
        private void Start() {
            Init(_items, new ScrollLayoutParams {
                ItemSpacing = _itemSpacing,
                ItemNormalScale = _itemNormalScale,
                ItemSnappedScale = _itemSnappedScale
            });
        }

        /// <summary> Inits the spacing and scale settings. </summary>
        public void Init(IEnumerable<GameObject> items, ScrollLayoutParams paramz) {
            _itemSpacing = paramz.ItemSpacing;
            _itemNormalScale = paramz.ItemNormalScale;
            _itemSnappedScale = paramz.ItemSnappedScale;
            // Copies the sequence into an array, so later changes to the passed collection are not
            // seen.
            _items = items.ToArray();
            ParentItemsTo(_content);
            LayoutItems();
        }

        /// <summary> Manually parents items to a parent that we need to be scrolled. </summary>
        private void ParentItemsTo(Transform parent) {
            // Setting transform.parent keeps world position, but LayoutItems then overwrites each
            // local position.
            foreach (var item in _items) {
                item.transform.parent = _content;
            }
        }

        /// <summary> Returns the content anchored position x. </summary>
        private float ContentOffset() {
            return _content.anchoredPosition.x;
        }

        private void SetContentOffset(float x) {
            var offset = _content.anchoredPosition;
            offset.x = x;
            _content.anchoredPosition = offset;
        }

        private float ScrollWidth() {
            return _scrollRectTransform.rect.width;
        }

        /// <summary> Calculate how close one item is to the focus offset. Focus is at the center.</summary>
        private float DistToFocus(GameObject item, float contentOffset, float windowWidth) {
            var focus = windowWidth / 2.0f;
            var localX = item.transform.localPosition.x;
            // Example: in an 800 viewport, item 1 sits at local 400 + 125 = 525. With content
            // offset -125, the distance is 525 - 125 - 400 = 0, so that item is centred.
            return Mathf.Abs(localX + contentOffset - focus);
        }

        private void Update() {
            ScaleItems();
            UpdateState();
            // Focus is checked after the state step, so it sees this frame's snapping move.
            NotifyItemFocus();
        }

        /// <summary> Sends a notification (via Unity event) if the nearest item to focus changed. </summary>
        private void NotifyItemFocus() {
            _focusedItemIndex = NearestIndexToSnap();
            if (_lastFocusedItemIndex != _focusedItemIndex) {
                OnItemFocus.Invoke(_focusedItemIndex);
                _lastFocusedItemIndex = _focusedItemIndex;
            }
        }

        private void UpdateState() {
            switch (_state) {
                case State.None:
                case State.Dragging: break;
                case State.Gliding: {
                    // With the default setting, velocity below 50 units per second counts as at
                    // rest. With no items the state stays Gliding.
                    var atRest = Math.Abs(_scrollRect.velocity.x) < _snapAtVelocity;
                    if (atRest && _items.Length > 0) {
                        // Clears the ScrollRect's inertia so it no longer moves the content while
                        // the offset is eased.
                        _scrollRect.StopMovement();
                        _scrollSnappedItemIndex = NearestIndexToSnap();
                        _scrollSnappedOffset = OffsetForSnapOnItem(_scrollSnappedItemIndex);
                        _state = State.Snapping;
                    }
                }
                break;
                case State.Snapping: {
                    // Covers 3 times deltaTime of the remaining gap each frame, which is 5% at 60
                    // fps. It approaches the target without landing on it exactly.
                    var newOffset = Mathf.Lerp(ContentOffset(), _scrollSnappedOffset, Time.deltaTime * 3);
                    SetContentOffset(newOffset);
                }
                break;
            }
        }

        private void ScaleItems() {
            var windowWidth = ScrollWidth();
            var contentOffset = ContentOffset();
            var maxOffset = windowWidth * _itemSnapProximity;

            foreach (var currentItem in _items) {
                var dist = DistToFocus(currentItem, contentOffset, windowWidth);
                // prox is 1 at the centre and falls linearly to 0 at maxOffset. In an 800 viewport
                // with proximity 0.2, maxOffset is 160, so an item 80 away gets prox 0.5 and scale
                // 200 with the defaults.
                var prox = 1.0f - Mathf.Min(dist / maxOffset, 1.0f);
                var scale = Mathf.Lerp(_itemNormalScale, _itemSnappedScale, prox);
                currentItem.transform.localScale = new Vector3(scale, scale, scale);
            }
        }

        private void LayoutItems() {
            var screenWidth = ScrollWidth();
            var halfScreenWidth = screenWidth / 2.0f;
            var centerY = _content.sizeDelta.y;
            // One spacing is added per extra item: 5 items, an 800 viewport and spacing 125 give
            // 800 + 500 = 1300. With no items, Max keeps the width at the viewport width.
            var centerWidth = Math.Max(screenWidth, screenWidth + (_items.Length - 1) * _itemSpacing);

            // Adjust content size to half the screens size on each side as padding.
            _content.sizeDelta = new Vector2(centerWidth, centerY);

            for (var i = 0; i < _items.Length; i++) {
                var currentItem = _items[i];
                var pos = new Vector3(halfScreenWidth + i * _itemSpacing, 0, 0);
                // Align item to screen on top.
                currentItem.transform.localPosition = pos;
            }

            // Scrolls to the left end of the content.
            _scrollRect.horizontalNormalizedPosition = 0;
        }

        // Handle Unity Event system callbacks

        public void OnBeginDrag(PointerEventData eventData) {
            _state = State.Dragging;
        }

        public void OnEndDrag(PointerEventData eventData) {
            _state = State.Gliding;
        }

        // Calculate the index (item) closest to the focus on the X (horizontal) component.

        private int NearestIndexToSnap() {
            // Calculate it by using the current offset
            var contentOffset = Math.Min(0, ContentOffset());
            // Offset magnitude over spacing, rounded to nearest: -300 with spacing 125 gives 2.4,
            // which rounds to 2. Positive offsets count as 0, and the result is capped at the last
            // index, or -1 when there are no items.
            var magicOffset = Math.Abs(contentOffset) / _itemSpacing;
            return Math.Min((int)(magicOffset + 0.5f), _items.Length - 1);
        }

        private float OffsetForSnapOnItem(int itemIndex) {
            var selectedItem = _items[itemIndex].transform;
            var itemX = selectedItem.localPosition.x;
            var focus = ScrollWidth() / 2.0f;
            // Negated distance of the item from the viewport centre: an item at 650 in an 800
            // viewport gives -(650 - 400) = -250.
            return -(itemX - focus);
        }

        public ScrollState GetState () {
            // Snapped is true as soon as snapping starts, before the content reaches its target.
            return new ScrollState() { Snapped = _state == State.Snapping, SnappedItemIndex = _focusedItemIndex };
        }
    }
}
