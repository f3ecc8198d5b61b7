/*
 * Builds a grid of tiles from a prefab and holds the state of a round on the disco floor: the
 * current combo colour, the streak of landings on it, and at most one coin. Awake creates the
 * tiles with random colours. Initialize starts a round by repainting every tile, removing the
 * coin, zeroing the streak and drawing a combo colour. Each landing goes through UpdateHit, which
 * updates the streak, draws a new combo colour and sets the combo lights. Coin placement,
 * particles and highlight effects are separate calls.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DiscoDave
{
	// The disco floor: a grid of tiles in four colours, a coin, and the lights that show the combo colour.
	public class Board : MonoBehaviour
	{
		private const float COMBO_HIGHLIGHT_TIME = 0.4f;
		private const int STREAK_PARTICLES = 20;

		[SerializeField] private Tile _tilePrefab;
		[SerializeField] private GameObject _coinPrefab;
		[SerializeField] private int _width = 4;
		[SerializeField] private int _height = 4;
		[SerializeField] private Color[] _colors =
		{
			new Color(1f, 0.2f, 0.4f), new Color(0.2f, 1f, 0.4f), new Color(0.2f, 0.6f, 1f), new Color(1f, 0.9f, 0.2f)
		};
		[SerializeField] private SquareLight[] _comboLights;
		[SerializeField] private SpectrumProcessor _spectrumProcessor;
		[SerializeField] private ParticleSystem _streakParticles;
		[SerializeField] private ParticleSystem _sparkles;
		[SerializeField] private AnimationCurve _pulseCurve;

		private Tile[,] _tiles;
		private GameObject _coin;
		private int _comboColorIndex;
		private int _streak;

		private void Awake()
		{
			_tiles = new Tile[_height, _width];
			for (int line = 0; line < _height; line++)
			{
				for (int column = 0; column < _width; column++)
				{
					Tile tile = Instantiate(_tilePrefab);
					tile.transform.position = new Vector3(column, 0, line);
					int colorIndex = RandomColorIndex();
					tile.Initialize(transform, line, column, colorIndex, _colors[colorIndex]);
					_tiles[line, column] = tile;
				}
			}
		}

		public int GetWidth()
		{
			return _width;
		}

		public int GetHeight()
		{
			return _height;
		}

		public GameObject GetTileObject(int line, int column)
		{
			return _tiles[line, column].gameObject;
		}

		public Material[] GetAllMaterials()
		{
			var tileMaterials = _tiles.Cast<Tile>().Select(t => t.GetComponentInChildren<Renderer>().material);
			return tileMaterials.Concat(_comboLights.Select(l => l.GetMaterial())).ToArray();
		}

		public void Initialize()
		{
			foreach (Tile tile in _tiles)
			{
				Repaint(tile);
			}
			DestroyCoin();
			_streak = 0;
			NewComboColor();
		}

		// A landing on the combo colour goes on with the streak, and the next combo colour is another one.
		public bool UpdateHit(Tile tile, int colorIndex)
		{
			bool hit = colorIndex == _comboColorIndex;
			// A miss resets the streak to 0. The new combo colour is drawn after the streak
			// changes, so NewComboColor fully lights the first _streak lights.
			_streak = hit ? _streak + 1 : 0;
			NewComboColor();
			if (hit)
			{
				// Streaks longer than the number of lights still count, but they highlight no
				// light.
				if (_streak <= _comboLights.Length)
				{
					_comboLights[_streak - 1].Highlight();
				}
				tile.Pulsate(_pulseCurve);
				_spectrumProcessor.HighlightVisuals();
			}
			return hit;
		}

		public int GetComboColorIndex()
		{
			return _comboColorIndex;
		}

		public void Repaint(Tile tile)
		{
			int colorIndex = RandomColorIndex();
			tile.SetColor(colorIndex, _colors[colorIndex]);
		}

		public void PlaceCoin(Tile tile)
		{
			// While a coin exists this does nothing. Otherwise the coin goes on a random tile
			// other than the given one.
			if (_coin != null)
			{
				return;
			}
			List<Tile> others = _tiles.Cast<Tile>().Where(t => t != tile).ToList();
			Tile target = others[Random.Range(0, others.Count)];
			_coin = Instantiate(_coinPrefab, target.transform.position, Quaternion.identity);
			_coin.transform.SetParent(transform);
		}

		public void DestroyCoin()
		{
			if (_coin != null)
			{
				Destroy(_coin);
			}
			_coin = null;
		}

		public void EmitStreakParticles()
		{
			_streakParticles.Emit(STREAK_PARTICLES);
		}

		public void EmitSparkles(int count, Vector3 position, Color color)
		{
			var emitParams = new ParticleSystem.EmitParams { position = position, startColor = color };
			_sparkles.Emit(emitParams, count);
		}

		public float HighlightComboIndicator()
		{
			foreach (SquareLight light in _comboLights)
			{
				light.Highlight();
			}
			return COMBO_HIGHLIGHT_TIME;
		}

		public void StopColorstreakAnimation()
		{
			foreach (SquareLight light in _comboLights)
			{
				light.StopAllCoroutines();
				light.ResetBurst();
			}
		}

		private void NewComboColor()
		{
			int previous = _comboColorIndex;
			// Draws from every index except the previous one. With 4 colours and a previous index
			// of 2, Range(0, 3) gives 0, 1 or 2, and 2 is raised to 3, so the result is 0, 1 or 3
			// with equal chance. The field starts at 0, so the first combo colour is never colour
			// 0.
			_comboColorIndex = Random.Range(0, _colors.Length - 1);
			if (_comboColorIndex >= previous)
			{
				_comboColorIndex++;
			}
			Color color = _colors[_comboColorIndex];
			for (int i = 0; i < _comboLights.Length; i++)
			{
				_comboLights[i].SetColor(color);
				_comboLights[i].SwitchState(i < _streak ? SquareLight.LightState.FullyLit : SquareLight.LightState.HalfLit);
			}
			_spectrumProcessor.SetColor(color);
		}

		private int RandomColorIndex()
		{
			return Random.Range(0, _colors.Length);
		}
	}
}
