using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public class SpriteCycle: MonoBehaviour {
	
	public List<SpriteRenderer> spriteRenderers = new List<SpriteRenderer>();
	[Range (0, 1)]
	public float offset = 0;
	
	private float mPosition;
	private float totalWidth = 1;
	
	public float position {
		get {
			return mPosition;
		}
		set {
			// save the scale from the parent
			float scale = transform.localScale.x;
			// update the position that we want to check in world space units
			mPosition = value;
			// convert the position to local space units
			if ( scale > 0 )
				mPosition /= scale;
			
			// loop through all sprites to get the total width
			totalWidth = 0.0f;
			var v = Vector3.zero;
			var i = 0;
			// First pass lays the sprites end to end from zero, so each frame starts from a fresh
			// layout.
			while ( i < spriteRenderers.Count ) {
				var spriteRenderer = spriteRenderers[i];
				if (spriteRenderer && spriteRenderer.sprite) {
					spriteRenderer.transform.localPosition = v;
					v.x += spriteRenderer.sprite.bounds.size.x;
					totalWidth += spriteRenderer.sprite.bounds.size.x;
				}
				i++;
			}
			
			// loop through all sprites to display them on the correct position
			var p = mPosition % totalWidth;
			for( i = 0; i < spriteRenderers.Count; i++ )
			{
				var spriteRenderer = spriteRenderers[i];
				if( spriteRenderer && spriteRenderer.sprite )
				{
					var v3 = spriteRenderer.transform.localPosition + Vector3.right * p;
					
					// A sprite scrolled fully past the left wraps to the right end. Example:
					// widths 10 and 10, p = -15: the first moves from -15 to 5, and the second
					// stays at -5.
					if( v3.x <= -spriteRenderer.sprite.bounds.size.x )
						v3.x += totalWidth;
					else if( v3.x > totalWidth )
						v3.x -= totalWidth;
					
					// Offset shifts the whole strip left by that fraction of its width.
					v3.x -= offset * totalWidth;
					spriteRenderer.transform.localPosition = v3;
				}
			}
		}
	}
	
	void Awake () {
		position = 0.0f;
	}
	
	void OnValidate () {
		position = 0.0f;
	}

}
