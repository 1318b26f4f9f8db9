/*
 * Fires tape projectiles. Shoot is refused while the cooldown runs; otherwise a coroutine waits
 * three frame ends, plays the shot sound and spawns a copy of the hidden template bullet tinted
 * with the reel colour. The cooldown is set to _rate at the spawn, not at the Shoot call, and
 * Update counts it down each frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Zenject;

public class TapeGun : BaseObstacleWeapon
{
	[Inject] private readonly SoundManager _soundManager;
	[SerializeField] private WpnBullet _bullet;
	[SerializeField] private ForceMode _forceMode;
	[SerializeField] private Vector2 _powerDiapasone;
	[SerializeField] private float _rate;
	[SerializeField] private SpriteRenderer _tapeReel;

	private int MaxShells = 4;

	private float _cooldownTime;
	
	public Color Color => _tapeReel.color;
	
	private void Start()
	{
		_bullet.gameObject.SetActive(false);
	}

	public override void Shoot(Vector2 targetPosition)
	{
		if (_cooldownTime > 0)
			return;

		StartCoroutine(SpawnBullet());
	}

	private IEnumerator SpawnBullet()
	{
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();

		_soundManager.PlaySfx("s_actionObstacle_tool_tapegun", "", null, false, false);

		var bullet = Instantiate(_bullet, BarrelPosition);
		bullet.SetColor(_tapeReel.color);
		bullet.transform.position = BarrelPosition.position;
		bullet.gameObject.SetActive(true);
		// The force points from the gun's origin out through the barrel and is scaled by a random
		// value between _powerDiapasone.x and y, so a barrel placed further from the origin pushes
		// harder.
		bullet.Rigidbody.AddForce((BarrelPosition.position - transform.position) * Random.RandomRange(_powerDiapasone.x, _powerDiapasone.y), _forceMode);
		_cooldownTime = _rate;
		yield return new WaitForEndOfFrame();
		// The bullet spawns under BarrelPosition and is detached one frame end later, after which
		// it moves freely in world space.
		bullet.transform.SetParent(null);
	}
	
	private void Update()
	{
		if (_cooldownTime > 0)
		{
			_cooldownTime -= Time.deltaTime;
		}
	}
}
