/*
 * Maps character events to tutorial events so gameplay can feed EventedTutorial.
 */
using System.Collections.Generic;

namespace DiscoDave
{
	public static class TutorialEventTranslator
	{
		static Dictionary<CharacterEvent, TutorialEvent> _characterEvents;
		
		/// <summary>
		/// The static constructor builds the table once, before the first call to Translatate.
		/// </summary>
		static TutorialEventTranslator()
		{
			_characterEvents = new Dictionary<CharacterEvent, TutorialEvent>();

			_characterEvents.Add(CharacterEvent.DaveHitGround, TutorialEvents.DaveHitGround);
			_characterEvents.Add(CharacterEvent.DaveAtMaxHeight, TutorialEvents.DaveAtMaxHeight);
			_characterEvents.Add(CharacterEvent.DaveMoved, TutorialEvents.DaveMoved);
	    }
		
		public static TutorialEvent Translatate(CharacterEvent cevent)
		{
			var tevent = TutorialEvents.Empty;
			
			// Any character event without an entry, including any added to CharacterEvent later,
			// becomes TutorialEvents.Empty.
			if (_characterEvents.TryGetValue(cevent, out var found))
				tevent = found;
			
			return tevent;			
		}
	}
}
