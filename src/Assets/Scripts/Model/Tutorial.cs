/*
 * Runs a scripted tutorial as an ordered queue of steps, each waiting for one named event. Consume
 * only looks at the head step, and a matching event runs that step's action and moves on to the
 * next step.
 */
using System.Linq;
using System.Collections.Generic;
using System;
namespace DiscoDave
{
	public static class TutorialEvents
	{
		public static TutorialEvent Empty = new TutorialEvent(string.Empty);
		public static TutorialEvent GameStarted = new TutorialEvent("game-started");
		public static TutorialEvent DaveHitGround = new TutorialEvent("dave-hit-ground");
		public static TutorialEvent DaveAtMaxHeight = new TutorialEvent("dave-is-high");
		public static TutorialEvent DaveMoved = new TutorialEvent("dave-moved");
		public static TutorialEvent UserSwiped = new TutorialEvent("user-swiped");
		public static TutorialEvent TutorialColorTimeout = new TutorialEvent("color-timeout");
		public static TutorialEvent TutorialComboTimeout = new TutorialEvent("combo-timeout");
		
	}

	public struct TutorialStep
	{
		public TutorialStep(TutorialEvent evnt, Action action)
		{
			TutorialEvent = evnt;
			Action = action;
		}
		public TutorialEvent TutorialEvent {get;private set;}
		public Action Action {get;private set;}
	}
	/// <summary>
	/// Length keeps the original number of steps and Count the number still waiting, so Length -
	/// Count gives the number completed.
	/// </summary>
	public class EventedTutorial : ITutorial
	{
		Queue<TutorialStep> _expectedEvents;
		public EventedTutorial(IEnumerable<TutorialStep> handlers)
		{
			_expectedEvents = new Queue<TutorialStep>(handlers);
			// handlers is enumerated twice, here and by the Queue constructor, so it must give the
			// same sequence both times.
			Length = handlers.Count();
		}
		public int Length {get;private set;}
		public int Count {get{return _expectedEvents.Count;}}
		public void Consume(TutorialEvent evnt)
		{
			// Events that do not match the current step are ignored rather than saved, so they
			// must arrive in the queued order.
			if(_expectedEvents.Count > 0)
			{
				var expected = _expectedEvents.Peek(); 
				if(expected.TutorialEvent.Equals(evnt))
				{
					// The action runs before the step is removed, so if it throws, the step stays
					// at the head.
					expected.Action.Invoke();
					_expectedEvents.Dequeue();
				}
			}
		}
	}
}
