/*
 * Keeps a blob shadow under this object's parent. SetPrefab spawns the shadow and records its
 * ground scale, and Update then pins the shadow to a fixed ground height under the parent,
 * shrinking it as the parent rises. Nothing runs until SetPrefab is called, and disabling the
 * component destroys the shadow.
 */
using UnityEngine;

namespace DiscoDave
{
	public class BlobShadowBehaviour : MonoBehaviour
	{
		const float HEIGHT_GROUND = 0.05f;
		const float HEIGHT_AIR = 2.5f;

		/// <summary>
		/// Static, so each SetPrefab call replaces the prefab for every instance.
		/// </summary>
		static GameObject _shadowPrefab;

		GameObject _shadow;
		Transform _shadowTransform;
		Transform _target;
		Vector3 _groundLevelScale;
		Vector3 _airLevelScale;

		public void SetPrefab (GameObject shadowPrefab)
		{
			_target = transform.parent;
			_shadowPrefab = shadowPrefab;
			if (_shadow != null)
			{
				Destroy(_shadow);
			}
			_shadow = Instantiate(_shadowPrefab, _target.position, _shadowPrefab.transform.rotation);
			_shadowTransform = _shadow.transform;
			_groundLevelScale = _shadowTransform.localScale;
			_airLevelScale = _groundLevelScale * 0.5f;
		}

		void OnDisable ()
		{
			if (_shadow != null)
			{
				Destroy(_shadow);
			}
		}

		void Update ()
		{
			if (_shadowTransform == null)
			{
				return;
			}
			// Worked example: a parent at y 1.3 gives (1.3 - 0.05) / 2.5 = 0.5, so the shadow is
			// midway between full and half scale. From y 2.55 upward it stays at half scale.
			_shadowTransform.localScale = Vector3.Lerp(_groundLevelScale, _airLevelScale, Mathf.Clamp01((_target.position.y - HEIGHT_GROUND) / HEIGHT_AIR));
			_shadowTransform.position = new Vector3(_target.position.x, HEIGHT_GROUND, _target.position.z);
		}
	}
}
