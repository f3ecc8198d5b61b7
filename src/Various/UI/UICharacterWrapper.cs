/*
 * Parents a character under this UI object at a fixed local offset and tilt, then recolours it as
 * default or locked by availability. Init has to run before SetAvailable, which uses the stored
 * character.
 */
using UnityEngine;

namespace DiscoDave {

	public class UICharacterWrapper : MonoBehaviour {

		private GameObject _character;
		private Vector3 _localPosition = new Vector3 (0.0f, -0.5f, 0.0f);
		private Vector3 _localRotation = new Vector3 (15.0f, 140.0f, 350.0f);

		public void Init (GameObject character) {
			_character = character;
			// Setting transform.parent keeps world placement. The fixed local position and
			// rotation below then override it.
			_character.transform.parent = gameObject.transform;
			_character.transform.localPosition = _localPosition;
			_character.transform.localRotation = Quaternion.Euler (_localRotation);
		}

		public void SetAvailable (bool available) {
			var color = available ? Character.CharacterColor.Default : Character.CharacterColor.Locked;
			Character.ChangeColor (_character, color);
		}
	}
}
