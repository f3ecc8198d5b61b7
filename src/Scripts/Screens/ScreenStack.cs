/*
 * Holds the registered screens by id and a stack of open ones, and tells each screen through
 * IScreen when it is added, removed, shown or hidden. Register must come before Push for an id; it
 * calls Init and then BecameHidden. Push hides the old top unless that screen was registered as
 * shown when covered; Pop and PopUntil remove entries and show the new top.
 */
using System;
using System.Collections.Generic;

namespace FENBENOR
{
	public interface IScreen
	{
		void Init();

		void AddedToStack(ScreenParams paramz);

		void RemovedFromStack();

		void BecameVisible();

		void BecameHidden();
	}

	public sealed class ScreenId : IEquatable<ScreenId>
	{
		private readonly string _name;

		public ScreenId(string name)
		{
			_name = name;
		}

		public bool Equals(ScreenId other)
		{
			return other != null && _name == other._name;
		}

		public override bool Equals(object obj)
		{
			return Equals(obj as ScreenId);
		}

		public override int GetHashCode()
		{
			return _name.GetHashCode();
		}

		public override string ToString()
		{
			return _name;
		}
	}

	public class ScreenParams
	{
		private readonly object _value;

		public ScreenParams()
		{
		}

		public ScreenParams(object value)
		{
			_value = value;
		}

		public T OrDefault<T>(T defaultValue)
		{
			// Gives defaultValue when no value was given or the value isn't a T; for example, a
			// boxed int asked for as long gives the default.
			return _value is T ? (T)_value : defaultValue;
		}
	}

	public class ScreenStack
	{
		public struct Entry
		{
			public ScreenId Id;
			public IScreen Screen;
		}

		private Dictionary<ScreenId, IScreen> _screens = new Dictionary<ScreenId, IScreen>();
		private HashSet<ScreenId> _shownWhenCovered = new HashSet<ScreenId>();
		private List<Entry> _stack = new List<Entry>();

		public Action<ScreenStack> OnPush;

		public void Register(ScreenId id, IScreen screen, bool shownWhenCovered = false)
		{
			_screens[id] = screen;
			if (shownWhenCovered)
			{
				_shownWhenCovered.Add(id);
			}
			screen.Init();
			screen.BecameHidden();
		}

		public IScreen Get(ScreenId id)
		{
			return _screens[id];
		}

		public Entry Top()
		{
			return _stack[_stack.Count - 1];
		}

		public void Push(ScreenId id)
		{
			Push(id, new ScreenParams());
		}

		public void Push(ScreenId id, ScreenParams paramz)
		{
			if (_stack.Count > 0 && !_shownWhenCovered.Contains(Top().Id))
			{
				Top().Screen.BecameHidden();
			}
			var entry = new Entry { Id = id, Screen = _screens[id] };
			_stack.Add(entry);
			entry.Screen.AddedToStack(paramz);
			if (OnPush != null)
			{
				OnPush(this);
			}
		}

		public void Pop()
		{
			// Throws on an empty stack. The removed screen gets only RemovedFromStack, never
			// BecameHidden, and the new top gets BecameVisible even if it stayed shown while
			// covered.
			RemoveTop();
			if (_stack.Count > 0)
			{
				Top().Screen.BecameVisible();
			}
		}

		public void PopUntil(ScreenId id)
		{
			// Stops at the first entry equal to id, counting from the top; if id isn't on the
			// stack, every entry is removed.
			while (_stack.Count > 0 && !Top().Id.Equals(id))
			{
				RemoveTop();
			}
			if (_stack.Count > 0)
			{
				Top().Screen.BecameVisible();
			}
		}

		private void RemoveTop()
		{
			var top = Top();
			_stack.RemoveAt(_stack.Count - 1);
			top.Screen.RemovedFromStack();
		}
	}
}
