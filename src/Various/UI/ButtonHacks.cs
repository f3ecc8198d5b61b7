/*
 * Defers an action to the end of the current frame. It runs a coroutine on the given Coroutines
 * object that waits for WaitForEndOfFrame and then invokes the action.
 */
using System.Collections;
using FENBENOR;
using UnityEngine;

namespace DiscoDave {
    public static class ButtonHacks {
        public static void ExecAtEndOfFrame(Coroutines coroutines, System.Action action) {
            coroutines.StartCoroutine(AtEndOfFrame(action));
        }

        static IEnumerator AtEndOfFrame(System.Action action) {
            yield return new WaitForEndOfFrame();
            action.Invoke();
        }
    } 
}
