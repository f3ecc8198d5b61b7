/*
 * Lets classes that are not MonoBehaviours start and stop coroutines by running them on the one
 * MonoBehaviour passed in; stopping a null coroutine is ignored.
 */
using UnityEngine;
using System.Collections;

namespace FENBENOR
{
	public class Coroutines
	{
		private MonoBehaviour _dontDestroy;

		public Coroutines(MonoBehaviour dontDestroy)
		{
			_dontDestroy = dontDestroy;
		}

		public Coroutine StartCoroutine(IEnumerator enumerator)
		{
			return _dontDestroy.StartCoroutine(enumerator);
		}

		public void StopCoroutine(Coroutine coroutine)
		{
			if(coroutine != null)
				_dontDestroy.StopCoroutine(coroutine);
		}
	}
}
