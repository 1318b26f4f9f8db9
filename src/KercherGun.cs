/*
 * Drives a pressure-washer tool that shows a water stream mesh and a spinning splash at Target
 * while active. Shoot shows both and slides the splash mask in. StopShooting snaps the mask to -20
 * and slides it to 0; only when that tween completes does it hide the meshes and clear
 * _isShooting, so Shoot calls during the 0.25 s wind-down are still ignored. Each fixed step,
 * FixedUpdate moves the splash to Target, scrolls the stream texture, and stretches the barrel and
 * the texture tiling to the target distance.
 */
using System;
using DG.Tweening;
using UnityEngine;
using Zenject;
using Random = UnityEngine.Random;

public class KercherGun : BaseObstacleWeapon
{
	[Inject] private readonly SoundManager _soundManager;
	[SerializeField] private Rigidbody _rigidBullet;
	[SerializeField] private ForceMode _forceMode;
	[SerializeField] private Vector2 _powerDiapasone;
	[SerializeField] private float _rate;

	private int MaxShells = 4;

	[SerializeField] private GameObject _waterSplash;
	[SerializeField] private Transform _splashMask;

	private Tween splashTween;

	private float _cooldownTime;

	private bool _isShooting;

	[SerializeField] private MeshRenderer _meshWater;

	private void Start()
	{
		// The splash spins from Start onward, one turn every 0.7 s, whether it is visible or not.
		_waterSplash.transform.localEulerAngles = Vector3.zero;
		_waterSplash.transform.DOLocalRotate(Vector3.back * 360, 0.7f, RotateMode.FastBeyond360)
		            .SetEase(Ease.Linear)
		            .SetLoops(-1);
	}

	public override void Shoot(Vector2 targetPosition)
	{
		if (_isShooting)
			return;

		_soundManager.PlaySfx("s_actionObstacle_tool_kerher", "", null, true, false);

		_isShooting = true;
		_meshWater.gameObject.SetActive(true);
		_waterSplash.gameObject.SetActive(true);

		splashTween?.Kill();
		splashTween = _splashMask.DOLocalMoveX(20, 0.3f).SetEase(Ease.Linear);
	}

	public override void StopShooting()
	{
		_soundManager.StopSound(SoundKeyType.key, "s_actionObstacle_tool_kerher");
		splashTween?.Kill();
		// Snapping to -20 before tweening to 0 makes every stop play the same 0.25 s slide,
		// wherever the start tween left the mask.
		_splashMask.SetLocalX(-20);
		
		splashTween = _splashMask.DOLocalMoveX(0, 0.25f).SetEase(Ease.Linear)
		                         .OnComplete(() =>
		                         {
			                         _meshWater.gameObject.SetActive(false);
			                         _isShooting = false;
			                         _waterSplash.gameObject.SetActive(false);
		                         });
	}

	private void FixedUpdate()
	{
		if (_isShooting)
		{
			// Сплэш
			_waterSplash.transform.position = new Vector3(Target.x, Target.y, _waterSplash.transform.position.z);

			// Скроллинг воды
			WaterMeshUvScroll();

			// Растягиваем распределитель
			var distance = (float) Math.Sqrt(Math.Pow(BarrelPosition.position.x - Target.x, 2) +
			                            Math.Pow(BarrelPosition.position.y - Target.y, 2));
			
			BarrelPosition.transform.localScale = new Vector3(distance * 1.1f,
			                                                  BarrelPosition.transform.localScale.y,
			                                                  BarrelPosition.transform.localScale.z);
			
			// Tiling grows with distance at one texture repeat per 3 units, so the water pattern
			// is not stretched; 9 units give 3 repeats.
			_meshWater.sharedMaterial.mainTextureScale =
				new Vector2(distance/3f, _meshWater.sharedMaterial.mainTextureScale.y);
		}
	}

	private void WaterMeshUvScroll()
	{
		// The offset moves by -0.05 per call and wraps back by 1 once it reaches -1: -0.95 becomes
		// -1.0, which wraps to 0. The writes go to the shared material, so every renderer using
		// that material scrolls as well.
		_meshWater.sharedMaterial.mainTextureOffset =
			new Vector2(_meshWater.sharedMaterial.mainTextureOffset.x - 0.05f, _meshWater.sharedMaterial.mainTextureOffset.y);
		
		if (_meshWater.sharedMaterial.mainTextureOffset.x <= -1)
		{
			_meshWater.sharedMaterial.mainTextureOffset =
				new Vector2(_meshWater.sharedMaterial.mainTextureOffset.x + 1, _meshWater.sharedMaterial.mainTextureOffset.y);
		}
	}
}
