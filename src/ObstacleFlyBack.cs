/*
 * Stages the level intro instead of a tool fight. A fade overlay starts shown, and a radar sweeps
 * once. Execute applies the base freeze but lets the camera follow, hides the ladder and collects
 * the path points. MoveIn then flies the helicopter along them, fades in the scene, pans to the
 * gate and opens and closes it. Finally it marks the running cycle action finished and starts the
 * next one.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using DG.Tweening.Core.Easing;
using DG.Tweening.Plugins;
using DG.Tweening.Plugins.Options;

public class ObstacleFlyBack : ActionObstacle
{
    [Header("Start level parameters")]
    [SerializeField]
    private FixiBaseGate _fixiBaseGate;
    [SerializeField]
    private List<Transform> _inPath;
    [SerializeField]
    private float _pathTime = 1f;
    [SerializeField]
    private SpriteRenderer _fade;
    
    [Header("Start level animations")]
    [SerializeField]
    private Transform _radar;

    /// <summary>
    /// Filled from _inPath in Execute and read by MoveIn.
    /// </summary>
    List<Vector3> _v3Path = new List<Vector3>();

    private void Awake()
    {
        _fade.gameObject.SetActive(true);
        _fade.SetAlpha(1,0);
    }

    private void Start()
    {
        // The three turns add 25, -65 and 40 degrees, which sum to zero, so the radar ends at its
        // starting angle.
        DOTween.Sequence()
            .Append(_radar.DOLocalRotate(Vector3.forward * 25f, 1.5f, RotateMode.LocalAxisAdd))
            .AppendInterval(0.5f)
            .Append(_radar.DOLocalRotate(Vector3.forward * -65f, 2f, RotateMode.LocalAxisAdd))
            .AppendInterval(0.2f)
            .Append(_radar.DOLocalRotate(Vector3.forward * 40f, 1f, RotateMode.LocalAxisAdd))
            .AppendInterval(0.5f);
    }

    public override void Execute()
    {
        base.Execute();

        // Undoes the camera freeze from the base Execute so the camera follows the flight in.
        HeliFlying.CamFreeze = false;
        HeliFlying.HideLadder(0f);

        foreach (var point in _inPath)
        {
            _v3Path.Add(point.position);
        }

        StartCoroutine(MoveIn());
    }

    IEnumerator MoveIn()
    {
        HeliFlying.CamFreeze = false;
        // Placed on the first point so the path starts without a jump; _inPath must not be empty.
        HeliFlying.transform.position = _v3Path[0];
         
        // A Catmull-Rom curve through the points, sampled at resolution 10.
        HeliFlying.transform.DOPath(_v3Path.ToArray(), _pathTime, PathType.CatmullRom, PathMode.Full3D, 10);
        yield return new WaitForSeconds(1f);
        _fade.SetAlpha(0f, 3f);
        // From here the camera is frozen, so only the scripted pan to the gate (without one, to
        // this landing) moves it.
        HeliFlying.CamFreeze = true;
        Camera.transform.DOMoveX((_fixiBaseGate != null ? _fixiBaseGate.transform : transform).position.x, 4f).SetEase(Ease.InOutQuad);

        // With a gate it opens at two seconds, closes at eight and the cycle moves on at ten.
        // Without one the wait is three seconds, so the cycle moves on at seven.
        yield return new WaitForSeconds(1f);
        _fixiBaseGate?.Open();
        yield return new WaitForSeconds(_fixiBaseGate == null ? 3 : 6);
        _fixiBaseGate?.Close();
        yield return new WaitForSeconds(2f);
        
        // Only the first action found in the Started state is marked finished, and the loop stops
        // there.
        foreach (var pair in CycleController.GameCycle)
        {
            if (pair.Value.State == ActionState.Started)
            {
                pair.Value.State = ActionState.Finished;
                break;
            }
        }
        
        CycleController.PlayNextAction();
    }
}
