/*
 * Fills the base URI template with the transaction id as argument 0 and the sandbox flag as
 * argument 1; "v/{0}/{1}" with "T1" and false gives "v/T1/False".
 */
namespace FENBENOR.IAP
{
	public class IOSUriBuilder : IUriBuilder
	{
		private string _baseUri;
		private bool _sandbox;

		public IOSUriBuilder(string baseUri, bool sandbox)
		{
			_baseUri = baseUri;
			_sandbox = sandbox;
		}

		public string Build(string transactionId)
		{
			return string.Format(_baseUri, transactionId, _sandbox);
		}
	}
}
