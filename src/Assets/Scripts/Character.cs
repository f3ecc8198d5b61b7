/*
 * Drives the player figure: a hop that repeats every second, grid moves that slide and flip the
 * model, a spin whose speed grows with the combo, and colour changes made by shifting a texture
 * offset. Init attaches a model once. Initialize starts a round, after which Move, the combo-roll
 * methods and ChangeColor react to play, and Die stops everything. Each time the hop cycle wraps,
 * the tile of the last move is queued as an interaction, as is any object entered by trigger.
 * GetInteractions hands that queue over once per frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace DiscoDave
{
	public sealed class Character : MonoBehaviour
	{
		public enum CharacterColor
		{
			Locked = 0,
			Default,
			TileColor1,
			TileColor2,
			TileColor3,
			TileColor4
		}

		/// <summary>
		/// MAX_ROLLS caps the combo spin level, and SPEED_ROLL is degrees per second per level, so
		/// at the cap the root spins at 1800 degrees a second.
		/// </summary>
		private const int MAX_ROLLS = 5;
		private const float SPEED_ROLL = 360f;
		private const float MAX_JUMPTIME = 1.0f;
		private const float INIT_JUMPTIME = 0.5f;
		private const float INIT_ANIMTIME = 0.5f;
		private const float SPEED_FLIP = 6f;
		private const float SPEED_MOVE = 8f;
		/// <summary>
		/// The colour texture is split into six vertical bands, one per CharacterColor value, and
		/// the offset steps by value / COLOR_COUNT; TileColor1 (2) gives 2/6, about 0.333.
		/// </summary>
		private const int COLOR_COUNT = 6;

		[SerializeField]
		private Material[] _accentMaterials;
		[SerializeField]
		private AnimationCurve _jumpCurve;
		[SerializeField]
		private AnimationCurve _scaleCurve;
		[SerializeField]
		private Transform _root;
		[SerializeField]
		private Transform _leftArm;
		[SerializeField]
		private Transform _rightArm;
		[SerializeField]
		private Transform _leftLeg;
		[SerializeField]
		private Transform _rightLeg;
		[SerializeField]
		private AnimationCurve _jointsCurve;
		[SerializeField]
		private Transform _flipTransform;

		/// <summary>
		/// Hop phase in seconds, from 0 to MAX_JUMPTIME. The previous frame's value lets IsHigh
		/// find the single frame that crosses 0.4.
		/// </summary>
		private float _previvousJumpTime;
		private float _currentJumpTime;
		private float _currentAnimTime;
		/// <summary>
		/// Logical cell as (column, row). It is set to the target as soon as a move starts, while
		/// the transform slides after it.
		/// </summary>
		private Vector2 _gridPos;
		private Transform _transform;
		private Material _material;
		private Queue<GameObject> _interactions;
		private int _boardColorIndex;
		private int _comboRollFactor;

		private Quaternion _initLeftLegRot;
		private Quaternion _initRightLegRot;
		private Quaternion _initLeftArmRot;
		private Quaternion _initRightArmRot;
		private Quaternion _initRootRot;
		/// <summary>
		/// Start and end of the current half-turn flip, kept so that an interrupted flip can be
		/// snapped to its end.
		/// </summary>
		private Quaternion _flipRotFrom;
		private Quaternion _flipRotTo;

		private Coroutine _moveCoroutine;
		private Coroutine _rollCoroutine;
		private Coroutine _flipCoroutine;

		[SerializeField]
		private TrailRenderer _trail;
		[SerializeField]
		private GameObject _blobShadowPrefab;

		/// <summary>
		/// Tile of the last accepted move. It is queued as an interaction each time the hop cycle
		/// wraps, which is how landing on it is reported.
		/// </summary>
		private GameObject _latestTileObject;
		/// <summary>
		/// The start cell (-1, 1) is one column left of the board. From there only a +x step passes
		/// Move's bounds check, and only if the board has at least two rows.
		/// </summary>
		static readonly Vector3 _initialPosition = new Vector2(-1, 1);
		/// <summary>
		/// Reused buffer returned by GetInteractions, so callers receive the same queue instance
		/// every frame.
		/// </summary>
		private Queue<GameObject> _getCollisions = new Queue<GameObject>();

		public int BoardColorIndex => _boardColorIndex;

		private void Awake()
		{
			_interactions = new Queue<GameObject>();
		}

		/// <summary>
		/// Swaps in a new model. The given root is parented under the flip transform at the old
		/// root's local position, the old root is destroyed, and rest rotations are cached for
		/// UpdatePose and the roll resets. The material is the renderer's shared one, so offset
		/// changes reach every renderer sharing it.
		/// </summary>
		public void Init(Transform root, Transform leftArm, Transform rightArm, Transform leftLeg, Transform rightLeg)
		{
			root.parent = _flipTransform;
			root.transform.localPosition = _root.localPosition;
			if (_root != null) {
				Destroy(_root.gameObject);
			}

			_root = root;
			_leftArm = leftArm;
			_rightArm = rightArm;
			_leftLeg = leftLeg;
			_rightLeg = rightLeg;
			_transform = transform;

			_initRootRot = _root.localRotation;
			_initLeftLegRot = _leftLeg.localRotation;
			_initRightLegRot = _rightLeg.localRotation;
			_initLeftArmRot = _leftArm.localRotation;
			_initRightArmRot = _rightArm.localRotation;

			_trail.enabled = true;
			_material = root.GetComponentInChildren<Renderer>().sharedMaterial;
			_latestTileObject = null;

			ChangeColor(CharacterColor.Default, Color.white);
		}

		private void InitShadow()
		{
			BlobShadowBehaviour blobShadow = _root.gameObject.AddComponent<BlobShadowBehaviour>();
			blobShadow.SetPrefab(_blobShadowPrefab);
		}

		/// <summary>
		/// Sets the hop and pose phase to the music's fraction through its current beat so the hops
		/// stay in step. It places the figure at the start cell facing +x, then after one frame
		/// re-enables the component, which Die switches off.
		/// </summary>
		private IEnumerator EnterScreenCoroutine(DiscoAudio discoAudio)
		{
			float delta = discoAudio.GetNormalizedBeatDelta();
			_previvousJumpTime = delta;
			_currentJumpTime = delta;
			_currentAnimTime = delta;
			_transform.rotation = Quaternion.Euler(0, 90, 0);
			_transform.position = new Vector3(_initialPosition.x, _jumpCurve.Evaluate(_currentJumpTime), _initialPosition.y);
			yield return null;
			enabled = true;
		}

		/// <summary>
		/// Starts a round and needs Init to have run first. The coroutines started here end in Die
		/// through StopAllCoroutines, so each round starts them again.
		/// </summary>
		public void Initialize(DiscoAudio discoAudio)
		{
			_gridPos = _initialPosition;
			ChangeColor(CharacterColor.Default, Color.white);
			_root.gameObject.SetActive(true);
			StartCoroutine(EnterScreenCoroutine(discoAudio));
			ResetComboRoll();
			StartCoroutine(RollCoroutine());
			InitShadow();
		}

		/// <summary>
		/// Swings the limbs about their local x axes from their rest rotations by the joints curve
		/// times 90 degrees, with legs and arms turning in opposite directions.
		/// </summary>
		private void UpdatePose()
		{
			_currentAnimTime += Time.deltaTime;
			_leftLeg.localRotation = _initLeftLegRot * Quaternion.Euler(new Vector3(_jointsCurve.Evaluate(_currentAnimTime) * 90, 0, 0));
			_rightLeg.localRotation = _initRightLegRot * Quaternion.Euler(new Vector3(_jointsCurve.Evaluate(_currentAnimTime) * -90, 0, 0));
			_leftArm.localRotation = _initLeftArmRot * Quaternion.Euler(new Vector3(_jointsCurve.Evaluate(_currentAnimTime) * -90, 0, 0));
			_rightArm.localRotation = _initRightArmRot * Quaternion.Euler(new Vector3(_jointsCurve.Evaluate(_currentAnimTime) * 90, 0, 0));
		}

		/// <summary>
		/// Advances the one-second hop. On wrap it keeps the remainder, so timing does not drift,
		/// and queues the current tile as landed on.
		/// </summary>
		private void Update()
		{
			_previvousJumpTime = _currentJumpTime;
			_currentJumpTime += Time.deltaTime;
			if (_currentJumpTime > MAX_JUMPTIME) {
				_currentJumpTime -= MAX_JUMPTIME;
				Interact(_latestTileObject);
			}
			// Height and squash come from the curves at the normalised phase. A scale-curve value
			// of 0.2 gives a multiplier of 0.15 and a scale of (1.15, 0.85, 1.15).
			_transform.position = new Vector3(_transform.position.x, _jumpCurve.Evaluate(_currentJumpTime / MAX_JUMPTIME), _transform.position.z);
			float scaleMultiplier = _scaleCurve.Evaluate(_currentJumpTime / MAX_JUMPTIME) * 0.75f;
			_transform.localScale = new Vector3(1 + scaleMultiplier, 1 - scaleMultiplier, 1 + scaleMultiplier);

			UpdatePose();
		}

		/// <summary>
		/// Zero steps and cells off the board are ignored, and the tile is fetched as (row,
		/// column), that is (y, x). A new move stops the running slide, and the next slide starts
		/// from the previous target cell.
		/// </summary>
		public void Move(Vector3 direction, Board board)
		{
			Vector2 targetPos = _gridPos + new Vector2(direction.x, direction.z);
			if (targetPos == _gridPos || targetPos.x < 0 || targetPos.x >= board.GetWidth() || targetPos.y < 0 || targetPos.y >= board.GetHeight()) {
				return;
			}
			_latestTileObject = board.GetTileObject((int)targetPos.y, (int)targetPos.x);

			if (_moveCoroutine != null) {
				StopCoroutine(_moveCoroutine);
			}
			_moveCoroutine = StartCoroutine(MoveCoroutine(direction));

			// A flip that is still running is snapped to its end rotation, so the next half turn
			// starts from a whole turn rather than from midway.
			if (_flipCoroutine != null) {
				StopCoroutine(_flipCoroutine);
				_flipTransform.localRotation = _flipRotTo;
			}
			_flipCoroutine = StartCoroutine(FlipCoroutine());
		}

		public void IncreaseComboRoll()
		{
			// The spin level stays within 0..MAX_ROLLS, and dropping to 0 in DecreaseComboRoll
			// also puts the root back to rest.
			_comboRollFactor = Mathf.Min(_comboRollFactor + 1, MAX_ROLLS);
		}

		public void DecreaseComboRoll()
		{
			_comboRollFactor = Mathf.Max(_comboRollFactor - 1, 0);
			if (_comboRollFactor == 0) {
				_root.localRotation = _initRootRot;
			}
		}

		public void ResetComboRoll()
		{
			_comboRollFactor = 0;
			_root.localRotation = _initRootRot;
		}

		/// <summary>
		/// Spins the root about its up axis at SPEED_ROLL degrees per second per level, so 3 levels
		/// give 1080 degrees a second. At level 0 it keeps running but adds no rotation.
		/// </summary>
		private IEnumerator RollCoroutine()
		{
			while (true) {
				_root.Rotate(Vector3.up, Time.deltaTime * SPEED_ROLL * _comboRollFactor);
				yield return null;
			}
		}

		/// <summary>
		/// Adds a half turn about x over roughly 1/SPEED_FLIP of a second. It then sets the exact
		/// end rotation, because t usually overshoots 1.
		/// </summary>
		private IEnumerator FlipCoroutine()
		{
			_flipRotFrom = _flipTransform.localRotation;
			_flipRotTo = Quaternion.Euler(180, 0, 0) * _flipTransform.localRotation;

			float t = 0;
			while (t < 1.0f) {
				t += Time.deltaTime * SPEED_FLIP;
				_flipTransform.localRotation = Quaternion.Lerp(_flipRotFrom, _flipRotTo, t);
				yield return null;
			}

			_flipTransform.localRotation = _flipRotTo;
		}

		/// <summary>
		/// _gridPos is updated before the slide so that later moves use the destination at once.
		/// The transform keeps its hop height and moves at SPEED_MOVE units a second, so a one-cell
		/// step takes about 0.125 s.
		/// </summary>
		private IEnumerator MoveCoroutine(Vector3 direction)
		{
			Vector2 crtPos = _gridPos;
			Vector2 target = _gridPos + new Vector2(direction.x, direction.z);

			_gridPos = target;
			_transform.forward = direction;
			while (crtPos != target) {
				crtPos = Vector2.MoveTowards(crtPos, target, SPEED_MOVE * Time.deltaTime);
				_transform.position = new Vector3(crtPos.x, _transform.position.y, crtPos.y);
				yield return null;
			}
		}

		/// <summary>
		/// Stops the slide, flip, spin and entry coroutines, resets the flip, hides the model and
		/// trail, and disables Update, which ends the hop and the tile queueing.
		/// </summary>
		public void Die()
		{
			StopAllCoroutines();
			_flipTransform.localRotation = Quaternion.identity;
			_root.gameObject.SetActive(false);
			_trail.enabled = false;
			enabled = false;
		}

		/// <summary>
		/// The board colour index is stored for the game's same-colour check, while the texture
		/// band comes from the combo colour index. Board index 0 maps to TileColor1, giving an
		/// offset of 2/6.
		/// </summary>
		public void ChangeColor(int boardColorIndex, int comboColorIndex, Color trailColor)
		{
			_boardColorIndex = boardColorIndex;

			float colorValue = (int)(BoardToCharacterColor(comboColorIndex));
			float texOffsetY = colorValue / COLOR_COUNT;
			_material.mainTextureOffset = new Vector2(0.0f, texOffsetY);
			_trail.material.color = trailColor;
		}

		/// <summary>
		/// The board index is the CharacterColor value minus TileColor1, so Default gives -1 and
		/// Locked gives -2.
		/// </summary>
		public void ChangeColor(CharacterColor characterColor, Color color)
		{
			_boardColorIndex = CharacterToBoardColor(characterColor);

			float colorValue = (int)characterColor;
			float texOffsetY = colorValue / COLOR_COUNT;
			_material.mainTextureOffset = new Vector2(0.0f, texOffsetY);
			_trail.material.color = color;
		}

		/// <summary>
		/// Null is ignored, which covers hop wraps that happen before any move has chosen a tile.
		/// </summary>
		private void Interact(GameObject other)
		{
			if (other == null) {
				return;
			}

			_interactions.Enqueue(other);
		}

		private void OnTriggerEnter(Collider other)
		{
			Interact(other.gameObject);
		}

		/// <summary>
		/// Moves every pending interaction into the shared buffer. The returned queue is cleared on
		/// the next call.
		/// </summary>
		public Queue<GameObject> GetInteractions()
		{
			_getCollisions.Clear();
			while (_interactions.Count > 0) {
				_getCollisions.Enqueue(_interactions.Dequeue());
			}
			return _getCollisions;
		}

		/// <summary>
		/// True only on the frame in which the hop phase crosses 0.4 seconds.
		/// </summary>
		public bool IsHigh()
		{
			return _previvousJumpTime <= 0.4f && _currentJumpTime > 0.4f;
		}

		private static CharacterColor BoardToCharacterColor(int boardColorIndex)
		{
			return (CharacterColor)(boardColorIndex + (int)CharacterColor.TileColor1);
		}

		private static int CharacterToBoardColor(CharacterColor color)
		{
			return (int)color - (int)CharacterColor.TileColor1;
		}

		/// <summary>
		/// Sets only the texture band on any object's renderer, including inactive children, and
		/// leaves the board index and trail unchanged.
		/// </summary>
		public static void ChangeColor(GameObject character, CharacterColor characterColor)
		{
			Material material = character.GetComponentInChildren<Renderer>(true).sharedMaterial;
			float colorValue = (int)characterColor;
			float texOffsetY = colorValue / COLOR_COUNT;
			material.mainTextureOffset = new Vector2(0.0f, texOffsetY);
		}
	}
}
