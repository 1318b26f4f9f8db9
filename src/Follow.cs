/*
 * Places the object at target plus offset after each frame's updates, in edit mode too.
 */
using UnityEngine;

[ExecuteInEditMode]
public class Follow : MonoBehaviour {
	public Transform target;
	public Vector3 offset;
	
	void LateUpdate () {
		if (target) {
			transform.position = target.position + offset;
		}
	}
}
