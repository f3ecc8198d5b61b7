/*
 * Two helpers for switching sets of objects. GroupsActivator stores named arrays of objects and
 * turns a whole array on or off by name. UIGroupState collects objects to enable and objects to
 * disable through chained calls, then applies both lists at once.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DiscoDave {
    public class GroupsActivator {
        private Dictionary<string, GameObject[]> _groups;

        public GroupsActivator() {
            _groups = new Dictionary<string, GameObject[]>();
        }

        public void AddGroup(string groupName, params GameObject[] gameObjects) {
            // Dictionary.Add throws if the name is already registered.
            _groups.Add(groupName, gameObjects);
        }

        public void SetActive(string groupName, bool value) {
            // An unregistered name throws KeyNotFoundException.
            var items = _groups[groupName];
            foreach (var it in items) {
                it.SetActive(value);
            }
        }
    }

    public class UIGroupState {
        private List<GameObject> _toEnable;
        private List<GameObject> _toDisable;

        public UIGroupState() {
            _toEnable = new List<GameObject>();
            _toDisable = new List<GameObject>();
        }

        public UIGroupState Enables(params GameObject[] toEnable) {
            _toEnable.AddRange(toEnable);
            return this;
        }

        public UIGroupState Disables(params GameObject[] toDisable) {
            _toDisable.AddRange(toDisable);
            return this;
        }

        /// <summary>
        /// Enables run before disables, so an object that appears in both lists ends up inactive.
        /// </summary>
        public void Apply() {
            foreach (var it in _toEnable) {
                it.SetActive(true);
            }
            foreach (var it in _toDisable) {
                it.SetActive(false);
            }
        }
    }
}
