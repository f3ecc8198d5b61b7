/*
 * Gives screens a typed entry point that forwards to the Inject call for any class implementing
 * IScreen.
 */
using Atlas;
using FENBENOR;

namespace DiscoDave
{
	public static class IOC
	{
		public static void InjectDependeciesInto<T>(T screen) where T : class, IScreen
		{
			screen.Inject();
		}
	}
}
