/*
 * Accepts log messages and discards them.
 */
namespace FENBENOR
{
	public class EmptyLogger : ILogger
	{
		public EmptyLogger()
		{
		}

		public void Log(string message)
		{
		}
	}
}
