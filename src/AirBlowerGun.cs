/*
 * Drives a continuous air-blower tool. Shoot starts a looping sound, spins the rotor fast, fades
 * the wind sprite in, plays particles and shows the stream mesh; StopShooting undoes each of
 * these. While _isShooting is set, FixedUpdate stretches BarrelPosition along its local x to reach
 * Target, which outside code writes. Further Shoot calls are ignored until StopShooting clears the
 * flag.
 */
using System;
using DG.Tweening;
using UnityEngine;
using Zenject;

public class AirBlowerGun : BaseObstacleWeapon
{
	[SerializeField] private GameObject _meshWater;
	[Inject] private readonly SoundManager _soundManager;
	[SerializeField] private ParticleSystem _particleSystem;
	[SerializeField] private SpriteRenderer _sprWind;
	[SerializeField] private Transform _rotor;

	private bool _isShooting;
	private Tween _rotationTween;
	private Tween _windTween;

	public override void Shoot(Vector2 targetPosition)
	{
		// Repeat calls while active return here, so the looping sound and the tweens are not
		// started a second time.
		if (_isShooting)
			return;
		_soundManager.PlaySfx("s_actionObstacle_tool_airgun", "", null, true, false);

		_rotationTween = TweenRotate(0.25f);

		_windTween?.Kill();
		_windTween = _sprWind.SetAlpha(0.5f, 0.5f);

		_particleSystem.Play();

		_isShooting = true;
		_meshWater.gameObject.SetActive(true);
	}

	public override void StopShooting()
	{
		_soundManager.StopSound(SoundKeyType.key, "s_actionObstacle_tool_airgun");
		_windTween?.Kill();
		_windTween = _sprWind.SetAlpha(0, 0.3f);

		// The rotor keeps spinning after a stop, only slower: one turn takes 1 s instead of 0.25
		// s.
		_rotationTween = TweenRotate(1);

		_particleSystem.Stop();

		_isShooting = false;
		_meshWater.gameObject.SetActive(false);
	}

	private void FixedUpdate()
	{
		if (!_isShooting)
			return;

		// This is the 2D distance from barrel to target, with z ignored. It is scaled by 1.1, so
		// 10 units give an x scale of 11.
		var distance = (float) Math.Sqrt(Math.Pow(BarrelPosition.position.x - Target.x, 2) +
		                            Math.Pow(BarrelPosition.position.y - Target.y, 2));

		BarrelPosition.transform.localScale = new Vector3(distance * 1.1f,
		                                                  BarrelPosition.transform.localScale.y,
		                                                  BarrelPosition.transform.localScale.z);
	}

	private Tween TweenRotate(float velocity)
	{
		// The old loop is killed and the rotor reset to zero before a new loop starts, so two
		// tweens never drive the rotor at once. Each loop turns a full 360° around z in the given
		// number of seconds.
		_rotationTween?.Kill();
		_rotor.localRotation = Quaternion.EulerAngles(Vector3.zero);
		return _rotor.DOLocalRotate(Vector3.forward * 360, velocity, RotateMode.FastBeyond360)
		             .SetEase(Ease.Linear)
		             .SetLoops(-1);
	}
}
