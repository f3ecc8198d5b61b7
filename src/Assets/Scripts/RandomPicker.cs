/*
 * Returns a random element that passes a predicate, or the given default when none does. Each Pick
 * shuffles its own list copy of the elements and takes the first match, so the sequence passed in
 * keeps its order.
 */
using System.Collections.Generic;
using System.Linq;
using System;

namespace FENBENOR {

	public class RandomPicker<T> : IPicker<T> where T : class
	{
		private List<T> _elements;
		private Func<T, bool> _predicate;
		private T _defaultz;

		public RandomPicker(IEnumerable<T> elements, Func<T, bool> predicate, T defaultz)
		{
			_elements = new List<T>(elements);
			_predicate = predicate;
			_defaultz = defaultz;
		}

		public T Pick()
		{
			_elements.Shuffle();
			var el = _elements.FirstOrDefault(_predicate);
			return el == null ? _defaultz : el;
		}
	}
}
