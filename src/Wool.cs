/*
 * Applies one material to both the body and tail skinned mesh renderers.
 */
using UnityEngine;

public class Wool : MonoBehaviour
{
	public GameObject body;
	public GameObject tail;

	public void SetMaterial(Material mat)
	{
		body.GetComponent<SkinnedMeshRenderer>().material = mat;
		tail.GetComponent<SkinnedMeshRenderer>().material = mat;
	}
}
