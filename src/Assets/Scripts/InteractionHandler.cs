/*
 * Dispatches queued GameObjects to handlers keyed by their tag, emptying the queue as it goes.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

namespace DiscoDave
{
    public class InteractionHandler
    {
        Dictionary<string, Action<GameObject>> _handleInteractions;
        public InteractionHandler(Dictionary<string, Action<GameObject>> handleInteractions)
        {
            _handleInteractions = handleInteractions;
        }
        public void Handle(Queue<GameObject> interactableObject)
        {
            // Drains the caller's queue completely, and entries that compare equal to null are
            // dropped without being handled.
            while (interactableObject.Count > 0)
            {
                var obj = interactableObject.Dequeue();
                if (obj != null)
                {
                    // A tag with no entry in the dictionary makes the indexer throw
                    // KeyNotFoundException.
                    _handleInteractions[obj.tag].Invoke(obj);
                }
            }
        }
    }
}
