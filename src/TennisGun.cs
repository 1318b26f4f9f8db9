/*
 * Fires tennis balls from a magazine of ball sprites in which the last entry is the next shot.
 * Shoot is refused during cooldown or while more than 10 of its balls still exist; otherwise it
 * plays the sound, starts the cooldown and spawns a ball after three frame ends. Each spawn copies
 * the next ball's colour onto the bullet, then Reload rotates the magazine. Update drops destroyed
 * bullets from _gm, so the live count falls as bullets expire.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using Zenject;

public class TennisGun : BaseObstacleWeapon
{
	[Inject] private readonly SoundManager _soundManager;
	[SerializeField] private WpnBullet _rigidBullet;
	[SerializeField] private ForceMode _forceMode;
	[SerializeField] private Vector2 _powerDiapasone;
	[SerializeField] private float _rate;
	[SerializeField] private List<SpriteRenderer> _ammoBalls;
	[SerializeField] private List<Color> _ammoPallete;

	private int MaxShells = 4;

	private float _cooldownTime;

	private void Start()
	{
		// The loop stops before the last ball, so the first shot uses whatever colour that sprite
		// has in the scene.
		for (int i = 0; i < _ammoBalls.Count - 1; i++)
		{
			_ammoBalls[i].SetColor(_ammoPallete.GetRandomItem());
		}

		_rigidBullet.gameObject.SetActive(false);
	}

	public override void Shoot(Vector2 targetPosition)
	{
		// _gm counts live spawned balls; with 11 still in flight, further shots are refused until
		// one is destroyed.
		if (_cooldownTime > 0 || _gm.Count > 10)
			return;
		_soundManager.PlaySfx("s_actionObstacle_tool_tennisgun", "", null, false, false);
		// The rate gate starts at the shot, so taps in the three frames before the spawn are refused
		// too; the spawn starts it again.
		_cooldownTime = _rate;
		StartCoroutine(SpawnBullet());
	}

	private IEnumerator SpawnBullet()
	{
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();

		var bullet = Instantiate(_rigidBullet, BarrelPosition);
		bullet.SetColor(_ammoBalls[_ammoBalls.Count - 1].color);
		Reload();
		bullet.transform.position = BarrelPosition.position;
		bullet.gameObject.SetActive(true);
		bullet.Rigidbody.AddForce((BarrelPosition.position - transform.position) * Random.RandomRange(_powerDiapasone.x, _powerDiapasone.y), _forceMode);

		_cooldownTime = _rate;

		_gm.Add(bullet.gameObject);
		yield return new WaitForEndOfFrame();
		bullet.transform.SetParent(null);
	}

	[SerializeField] private List<GameObject> _gm;

	private void Update()
	{
		for (int i = _gm.Count - 1; i >= 0; i--)
		{
			// Destroyed Unity objects compare equal to null, which is how expired bullets are
			// found; walking the list backwards keeps the indices valid while removing.
			if (_gm[i] == null)
			{
				_gm.RemoveAt(i);
			}
		}

		if (_cooldownTime > 0)
		{
			_cooldownTime -= Time.deltaTime;
		}
	}

	private void Reload()
	{
		for (int i = 0; i < _ammoBalls.Count - 1; i++)
		{
			_ammoBalls[i].transform.DOLocalMoveY(_ammoBalls[i].transform.localPosition.y + 0.35f, 0.1f);
		}

		// The fired ball's sprite is reused: it is reset to y 0, recoloured, scaled up from zero
		// and moved to the front while the others slide up 0.35 each. With [A,B,C,D], D is fired,
		// the order becomes [D,A,B,C], and C is next.
		var ball = _ammoBalls[_ammoBalls.Count - 1];
		ball.transform.SetLocalY(0);
		ball.SetColor(_ammoPallete.GetRandomItem());
		ball.transform.localScale = Vector3.zero;
		ball.transform.DOScale(Vector3.one, 0.5f);
		_ammoBalls.RemoveAt(_ammoBalls.Count - 1);
		_ammoBalls.Insert(0, ball);
	}
}
