/*
 * Collects named key/value parameters for an analytics event through chainable Add calls and hands
 * them out as a dictionary.
 */
using System.Collections.Generic;
using UnityEngine.Analytics;
using UnityEngine;

namespace FENBENOR
{
	public class AnalyticsEvent
	{
		public IDictionary<string, object> _dict;

		public AnalyticsEvent(string name)
		{
			Name = name;
			_dict = new Dictionary<string, object>();
		}

		public string Name { get; private set; }

		public AnalyticsEvent Add(string key, string value)
		{
			// Dictionary.Add throws on a repeated key, so each key can be added only once per
			// event.
			_dict.Add(key, value);
			return this;
		}

		public AnalyticsEvent Add(string key, float value)
		{
			_dict.Add(key, value);
			return this;
		}

		public IDictionary<string, object> AsDict()
		{
			return _dict;
		}
	}
}
