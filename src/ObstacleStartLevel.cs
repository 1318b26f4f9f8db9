/*
 * Runs the helicopter's departure from or arrival at the base as one step of the level's action
 * cycle. Execute copies either the in path or the out path into _v3Path, depending on IsEnd, then
 * runs MoveIn or MoveOut as a coroutine. MoveOut places the helicopter at the first out point,
 * opens the gate, flies the path, pans the camera and then calls Complete. MoveIn flies the in
 * path, opens and closes the gate, and passes control on with CycleController.PlayNextAction. When
 * no gate is assigned, the ladder is hidden or shown instead.
 */
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;

public class ObstacleStartLevel : ActionObstacle
{
	[HeaderAttribute("Start level parameters")]
	[SerializeField] private FixiBaseGate _fixiBaseGate;
	[SerializeField] private List<Transform> _inPath;
	[SerializeField] private List<Transform> _outPath;
	[SerializeField] private bool _breakFreezeCam;

	[SerializeField] private float _visualInclinationTime = 4f;
	[SerializeField] private float _pathTime = 6f;

	private List<Vector3> _v3Path = new List<Vector3>();


	[HeaderAttribute("Start level animations")]
	[SerializeField] private Transform _radar;

	private void Start()
	{
		// The radar sweep plays once: +25°, -65° and +40° around z, which returns it to its
		// starting angle after 5.7 s.
		DOTween.Sequence()
		               .Append(_radar.DOLocalRotate(Vector3.forward * 25, 1.5f, RotateMode.LocalAxisAdd))
		               .AppendInterval(0.5f)
		               .Append(_radar.DOLocalRotate(Vector3.forward * -65, 2f, RotateMode.LocalAxisAdd))
		               .AppendInterval(0.2f)
		               .Append(_radar.DOLocalRotate(Vector3.forward * 40, 1f, RotateMode.LocalAxisAdd))
		               .AppendInterval(0.5f);
	}

	public override void Execute()
	{
		base.Execute();

		FlyInputController.SetColliderState(true);

		// Path points are copied as world positions at this moment; later moves of the marker
		// transforms are not followed.
		foreach (var p in IsEnd ? _inPath : _outPath)
		{
			_v3Path.Add(p.position);
		}

		if (!IsEnd)
		{
			HeliFlying.transform.position = _outPath[0].position;
		}
		else
		{
			// On arrival, the first action found in the Started state is marked Finished before
			// the fly-in coroutine starts.
			foreach (var a in CycleController.GameCycle)
			{
				if (a.Value.State == ActionState.Started)
				{
					a.Value.State = ActionState.Finished;
					break;
				}
			}
		}

		StartCoroutine(IsEnd ? MoveIn() : MoveOut());
	}

	private System.Collections.IEnumerator MoveIn()
	{
		if (_breakFreezeCam)
		{
			HeliFlying.CamFreeze = false;
		}

		HeliFlying.transform.DOPath(_v3Path.ToArray(), _pathTime, PathType.CatmullRom, PathMode.Full3D)
		          .SetEase(Ease.OutSine);

		Camera.transform.DOMoveX(transform.position.x, 3f).SetEase(Ease.InOutQuad); 
		if (_fixiBaseGate == null)
		{
			HeliFlying.HideLadder(1f);
		}
		
		_fixiBaseGate?.Open();

		// The wait is 5 s with a gate and 2 s without one, then 1 s more after closing before the
		// next action is played.
		yield return new WaitForSeconds(_fixiBaseGate == null ? 2 : 5);

		_fixiBaseGate?.Close();

		yield return new WaitForSeconds(1f);

		CycleController.PlayNextAction();
	}

	private System.Collections.IEnumerator MoveOut()
	{
		if (_fixiBaseGate == null)
		{
			HeliFlying.HideLadder(0f);
		}

		// The camera snaps at the end of the frame, and the fly-out begins 0.5 s after the gate
		// opens.
		yield return new WaitForEndOfFrame();

		Camera.transform.DOMoveX(transform.position.x, 0f);
		_fixiBaseGate?.Open();
		yield return new WaitForSeconds(0.5f);

		HeliFlying.transform.DOPath(_v3Path.ToArray(), _pathTime, PathType.CatmullRom, PathMode.Full3D)
		               .SetEase(Ease.OutSine);

		HeliFlying.VisualInclination(_visualInclinationTime);
		yield return new WaitForSeconds(3f);

		// The camera pans in local x to 5 units past the path's last point.
		Camera.transform.DOLocalMoveX(_v3Path[_v3Path.Count - 1].x + 5, 2f).SetEase(Ease.InOutQuad);
		yield return new WaitForSeconds(1f);
		UnscaleCamera();
		yield return new WaitForSeconds(2f);

		Complete();

		if (_fixiBaseGate == null)
		{
			HeliFlying.ShowLadder(1.5f);
		}
		// Once complete, the obstacle moves to local z 8 at once.
		transform.DOLocalMoveZ(8, 0f);
		_fixiBaseGate?.Close();
	}
}
