/*
 * Slides a logo and a ball between their hidden and shown anchor positions along an animation
 * curve. Each object has its own coroutine handle, so moving one never interrupts the other.
 * Calling again for the same object stops the running move and starts a new one from wherever the
 * object is now.
 */
using System.Collections;
using UnityEngine;

public class LogoAnimation : MonoBehaviour
{
	[SerializeField]
	private AnimationCurve _curve;
	[SerializeField]
	private float _speed;
	[SerializeField]
	private Transform _logo;
	[SerializeField]
	private Transform _logoHidden;
	[SerializeField]
	private Transform _logoShown;
	[SerializeField]
	private Transform _ball;
	[SerializeField]
	private Transform _ballHidden;
	[SerializeField]
	private Transform _ballShown;
	private Coroutine _ballCoroutine;
	private Coroutine _logoCoroutine;
	public void ShowLogo()
	{
		if(_logoCoroutine != null)
		{
			StopCoroutine(_logoCoroutine);
		}	
		_logoCoroutine = StartCoroutine(Move(_logo,_logoShown.position,false));
	}
	public void HideLogo()
	{
		if(_logoCoroutine != null)
		{
			StopCoroutine(_logoCoroutine);
		}
		_logoCoroutine = StartCoroutine(Move(_logo,_logoHidden.position,true));
	}
	public void ShowBall()
	{
		if(_ballCoroutine != null)
		{
			StopCoroutine(_ballCoroutine);
		}
		_ballCoroutine = StartCoroutine(Move(_ball, _ballShown.position, false));
	}
	public void HideBall()
	{
		if(_ballCoroutine != null)
		{
			StopCoroutine(_ballCoroutine);
		}
		_ballCoroutine = StartCoroutine(Move(_ball, _ballHidden.position, true));
	}
	
	/// <summary>
	/// Activates the object first so it can be seen while moving, then eases it from its current
	/// position to the target. A move takes 1/_speed seconds, and with a _speed of 0 it never ends.
	/// At the end it snaps exactly onto the target and deactivates the object if hide is set.
	/// </summary>
	IEnumerator Move(Transform obj, Vector3 to, bool hide)
	{
		obj.gameObject.SetActive(true);
		var from = obj.position;
		float t = 0;
		while(t < 1)
		{
			// t is sampled before it is incremented, so the first frame uses curve(0) and the last
			// sample can stay below 1, which is why the position is set again after the loop.
			obj.position = Vector3.Lerp(from, to, _curve.Evaluate(t));
			t += Time.deltaTime * _speed;
			yield return null;
		}
		obj.position = to;
		obj.gameObject.SetActive(!hide);
	}
}
