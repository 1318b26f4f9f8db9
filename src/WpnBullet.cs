/*
 * A projectile with a fixed lifetime: FixedUpdate counts _lifetime down by the frame time and
 * destroys the object once it reaches zero. SetColor tints every sprite but keeps each sprite's
 * own alpha.
 */
using System.Collections.Generic;
using UnityEngine;

public class WpnBullet : MonoBehaviour
{
	#region Insp

	[SerializeField] private float _lifetime;
	[SerializeField] private List<SpriteRenderer> _sprites;
	[SerializeField] public Rigidbody Rigidbody;

	#endregion

	public void SetColor(Color color)
	{
		foreach (var spr in _sprites)
		{
			spr.color = new Color(color.r, color.g, color.b, spr.color.a);
		}
	}

	private void FixedUpdate()
	{
		if (_lifetime <= 0)
			Destroy(gameObject);
		else
			_lifetime -= Time.deltaTime;
	}
}
