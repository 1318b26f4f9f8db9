/*
 * Faces the object by horizontal input and drives the animator's Forward parameter with the
 * input's magnitude.
 */
using UnityEngine;

public class CharacterMotion : MonoBehaviour {
	private Animator animator;
	
	void Start() {
		animator = GetComponent<Animator>();
	}
	
	void Update() {
		float move = Input.GetAxis("Horizontal");
		
		Vector3 eulerRotation = transform.localEulerAngles;
		
		// At zero input the yaw keeps its current value.
		if (move < 0)
			eulerRotation.y = 180.0f;
		else if (move > 0)
			eulerRotation.y = 0.0f;
		
		transform.localRotation = Quaternion.Euler(eulerRotation);
		
		animator.SetFloat("Forward", Mathf.Abs(move));
	}
}
