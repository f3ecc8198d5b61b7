/*
 * Passes text ids through unchanged and ignores format values; SetLocale reports the requested
 * locale back at once, while GetLocale always reads en-US.
 */
using System;

namespace FENBENOR
{
	public class EmptyLocalization : ILocalizer
	{
		public EmptyLocalization()
		{
		}

		public string Get(string id)
		{
			return id;
		}

		public string Get(string id, params string[] formatParams)
		{
			return id;
		}

		public void SetLocale(string locale, Action<string> done)
		{
			if(done != null)
				done(locale);
		}

		public string GetLocale()
		{
			return "en-US";
		}
	}
}
