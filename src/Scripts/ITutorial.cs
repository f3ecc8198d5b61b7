/*
 * Defines tutorial events as named values, the interface that receives them, and a tutorial that
 * ignores every event.
 */
using System;

namespace DiscoDave
{
	public struct TutorialEvent : IEquatable<TutorialEvent>
	{
		private string _name;

		public TutorialEvent(string name)
		{
			_name = name;
		}

		/// <summary>
		/// Two events are equal when their names are equal as strings.
		/// </summary>
		public bool Equals(TutorialEvent other)
		{
			return _name.Equals(other._name);
		}
	}

	public interface ITutorial
	{
		void Consume(TutorialEvent evnt);
	}

	public class EmptyTutorial : ITutorial
	{
		public void Consume(TutorialEvent evnt) { }
	}
}
