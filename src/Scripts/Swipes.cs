/*
 * Turns arrow keys and mouse drags into Swipe values with a direction, a validity flag and an id
 * from a shared IdSource. Sources can be combined so the first one with a swipe wins each frame. A
 * mouse drag keeps one id for as long as the button is held, so callers can tell a continuing
 * swipe from a new one.
 */
using System;
using UnityEngine;

namespace DiscoDave
{
	public class IdSource
	{
		private int _id;

		public int NextId()
		{
			// Pre-increment, so the first id is 1.
			return ++_id;
		}
	}

	public class KeyboardSwipe : ISwipeSource
	{
		private IdSource _idSource;

		public KeyboardSwipe(IdSource idSource)
		{
			_idSource = idSource;
		}

		public Swipe Update()
		{
			// Keys are checked in the order left, right, up, down, so only one arrow counts per
			// frame.
			var swipe = new Swipe();
			if (Input.GetKeyDown(KeyCode.LeftArrow))
			{
				swipe.Direction = Vector3.left;
				swipe.Id = _idSource.NextId();
			}
			else if (Input.GetKeyDown(KeyCode.RightArrow))
			{
				swipe.Direction = Vector3.right;
				swipe.Id = _idSource.NextId();
			}
			else if (Input.GetKeyDown(KeyCode.UpArrow))
			{
				swipe.Direction = Vector3.up;
				swipe.Id = _idSource.NextId();
			}
			else if (Input.GetKeyDown(KeyCode.DownArrow))
			{
				swipe.Direction = Vector3.down;
				swipe.Id = _idSource.NextId();
			}

			swipe.HasValue = (swipe.Direction != Vector3.zero);

			return swipe;
		}
	}

	public class MouseSwipe : ISwipeSource
	{
		private IdSource _idSource;
		private float _minDist;
		private Vector3 _currentSwipeStartPos;
		private int _currentSwipeId;

		public MouseSwipe(IdSource idSource, float minDist)
		{
			_idSource = idSource;
			_minDist = minDist;
		}

		public Swipe Update()
		{
			var swipe = new Swipe();

			// A press records the start position and a new id, and later frames of the same hold
			// reuse them.
			if (Input.GetMouseButtonDown(0))
			{
				_currentSwipeStartPos = Input.mousePosition;
				_currentSwipeId = _idSource.NextId();
			}

			if (Input.GetMouseButton(0))
			{
				var diff = Input.mousePosition - _currentSwipeStartPos;
				// Direction is filled on every held frame, but HasValue turns true only once the
				// drag from the start exceeds _minDist pixels.
				swipe.HasValue = Vector3.Magnitude(diff) > _minDist;
				swipe.Direction = Vector3.Normalize(diff);
				swipe.Id = _currentSwipeId;
			}

			return swipe;
		}

		public static MouseSwipe ResolutionIndependent(IdSource idSource, float swipeMinInches)
		{
			var dpi = Screen.dpi > 0 ? Screen.dpi : 160f; // 0 when the device doesn't report it
			// For example, 0.25 inches at the 160 dpi fallback gives a 40 pixel threshold.
			var minDist = swipeMinInches * dpi;
			return new MouseSwipe(idSource, minDist);
		}
	}

	public class MultipleSwipeSources : ISwipeSource
	{
		private ISwipeSource[] _sources;
		private Swipe EMPTY = default(Swipe);

		public MultipleSwipeSources(params ISwipeSource[] sources)
		{
			_sources = sources;
		}

		public Swipe Update()
		{
			// Sources are polled in order and the loop stops at the first swipe with a value, so
			// later sources are not updated that frame.
			foreach (var source in _sources)
			{
				var swipe = source.Update();
				if (swipe.HasValue)
					return swipe;
			}
			return EMPTY;
		}
	}
}
