/*
 * Adapts SmartLocalization's LanguageManager to the localizer interface. SetLocale stores the
 * caller's callback and asks for the new language. The manager's change event then reports the
 * loaded language code to that callback once and clears it.
 */
using System;
using SmartLocalization;

namespace FENBENOR
{
	public class SmrtLocalizer : ILocalizer
	{
		private LanguageManager _languageManager;
		private Action<string> _changedLanguageCallback;

		public SmrtLocalizer(LanguageManager languageManager)
		{
			_languageManager = languageManager;
			_languageManager.OnChangeLanguage += LanguageChanged;
		}

		private void LanguageChanged(LanguageManager thisLanguageManager)
		{
			if (_changedLanguageCallback != null)
			{
				_changedLanguageCallback(GetLocale());
				_changedLanguageCallback = null;
			}
		}

		public string Get(string id)
		{
			return _languageManager.GetTextValue(id);
		}

		public string Get(string id, params string[] formatParams)
		{
			string format = _languageManager.GetTextValue(id);
			// string.Format throws when the text has more placeholders than the values given.
			return string.Format(format, formatParams);
		}

		public void SetLocale(string locale, Action<string> done)
		{
			// Stored before ChangeLanguage, so it is already set if the event is raised during
			// that call.
			_changedLanguageCallback = done;
			_languageManager.ChangeLanguage(locale);
		}

		public string GetLocale()
		{
			return _languageManager.CurrentlyLoadedCulture.languageCode;
		}
	}
}
