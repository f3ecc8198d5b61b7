/*
 * Fills the base URI template with the sandbox flag as argument 0; for example
 * "verify?sandbox={0}" with true gives "verify?sandbox=True".
 */
namespace FENBENOR.IAP
{
	public class IOSLegacyUriBuilder : IUriBuilder
	{
		private string _baseUri;
		private bool _sandbox;

		public IOSLegacyUriBuilder(string baseUri, bool sandbox)
		{
			_baseUri = baseUri;
			_sandbox = sandbox;
		}

		public string Build(string transactionId)
		{
			return string.Format(_baseUri, _sandbox);
		}
	}
}
