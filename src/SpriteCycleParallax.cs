/*
 * Scrolls a sibling SpriteCycle by the target's x times factor.x and sets its own local y to the
 * target's y times factor.y.
 */
using UnityEngine;

[ExecuteInEditMode]
[RequireComponent (typeof (SpriteCycle))]
public class SpriteCycleParallax : MonoBehaviour {
	public Transform target;
	public Vector2 factor;
	
	private SpriteCycle spriteCycle;
		
	void Awake () {
		spriteCycle = GetComponent<SpriteCycle>();
	}
	void Start () {
		// A target that is already set is kept; otherwise the main camera is used if one exists.
		if (!target && Camera.main) {
			target = Camera.main.transform;
		}
	}
	
	void Update () {
		if( target && spriteCycle ) {
			spriteCycle.position = target.position.x * factor.x;
			var p = transform.localPosition;
			p.y = target.position.y * factor.y;
			transform.localPosition = p;
		}		
	}
}
