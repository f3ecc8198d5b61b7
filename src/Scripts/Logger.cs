/*
 * Logs by appending each message and a line break to a UI Text.
 */
using UnityEngine;
using UnityEngine.UI;

namespace FENBENOR
{
	public class Logger : ILogger
	{
		private Text _text;

		public Logger(Text text)
		{
			_text = text;
		}

		public void Log(string message)
		{
			_text.text += message + System.Environment.NewLine;
		}
	}
}
