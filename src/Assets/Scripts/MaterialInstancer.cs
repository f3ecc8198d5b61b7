/*
 * Declares no members, and its only effect is through RequireComponent, which ties it to a
 * GameObject that has a Renderer.
 */
using UnityEngine;

namespace DiscoDave
{
	[RequireComponent(typeof(Renderer))]
	public class MaterialInstancer : MonoBehaviour
	{
	}
}
