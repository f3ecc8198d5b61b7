/*
 * Turns a screen swipe into a single board direction, either along X or along Z, and reports each
 * swipe only once by remembering its Id.
 */
using UnityEngine;

namespace DiscoDave
{
    public class BoardSwipeSource
    {
        BoardSwipe EMPTY;
        Swipe _lastConsumedSwipe;
        float _boardTilt;
        public BoardSwipeSource(float boardTilt)
        {
            _boardTilt = boardTilt;
            EMPTY = new BoardSwipe();
        }

        /// <summary>
        /// Swipes without a value, or with the Id already consumed, return the shared empty result.
        /// </summary>
        public BoardSwipe Update(Swipe swipe)
        {
            if (swipe.HasValue && swipe.Id != _lastConsumedSwipe.Id)
            {
                _lastConsumedSwipe = swipe;

                var worldDirection = swipe.Direction;
                // The swipe is rotated about Z by the board tilt so that its axes line up with the
                // board before the dominant axis is picked.
                var sceneDirection = Quaternion.Euler(0,0,_boardTilt) * worldDirection;

                var boardSwipe = new BoardSwipe()
                {
                    HasValue = true
                };

                // Screen x maps to board right and screen y to board forward, and a tie goes to
                // forward. For example, with a tilt of 0, (0.3, -0.8) gives -forward.
                if (Mathf.Abs(sceneDirection.x) > Mathf.Abs(sceneDirection.y))
                {
                    boardSwipe.Direction = Mathf.Sign(sceneDirection.x) * Vector3.right;
                }
                else
                {
                    boardSwipe.Direction = Mathf.Sign(sceneDirection.y) * Vector3.forward;
                }

                return boardSwipe;
            }

            return EMPTY;
        }
    }
}
