/*
 * Writes log messages to the Unity console through Debug.Log.
 */
using UnityEngine;

namespace FENBENOR
{
	public class ConsoleLogger : ILogger
	{
		public ConsoleLogger()
		{
		}

		public void Log(string message)
		{
			Debug.Log(message);
		}
	}
}
