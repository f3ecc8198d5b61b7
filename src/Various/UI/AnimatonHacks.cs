/*
 * Rewinds a named clip to time zero, applies that pose, and leaves the animation stopped.
 */
using UnityEngine;

namespace DiscoDave {
    public static class AnimationHacks {
        public static void Reset(Animation animation, string animName) {
            animation[animName].time = 0.0f;
            animation.Sample();
            animation.Play();
            animation.Stop();
        }
    }
}
