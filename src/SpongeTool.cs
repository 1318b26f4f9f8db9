/*
 * A sponge tool that cleans Dirty components. Its Update runs the base focus pass and then a
 * second raycast that lets Dirty targets gain focus. Its Work hides the dirt immediately, plays
 * particles and sound, and scrubs the sprite for about 2.6 s: 0.2 s down, 11 passes of 0.2 s, and
 * 0.2 s back. It then marks the component Fixed and releases.
 */
using System.Collections;
using System.Linq;
using DG.Tweening;
using UnityEngine;

public class SpongeTool : BaseFixingTool
{
    [SerializeField] private ParticleSystem _dirt;

    protected override IEnumerator Work()
    {
        StartCoroutine(base.Work());
        OnStart();
        _dirt.Play();

        _soundManager.PlaySfx("s_boardRepair_tool_sponge", "", null, false, false);
        Sprite.transform.DOLocalMoveY(.5f, 0.2f);
        yield return new WaitForSeconds(0.2f);

        // Each of the 11 passes lifts the sprite to local y 1, then to y 2, each time with a
        // random x in [-2, -1].
        for (int i = 0; i <= 10; i++)
        {
            Sprite.transform.DOLocalMoveY(1f, 0.1f);
            Sprite.transform.DOLocalMoveX(Random.Range(0, 1f) - 2, 0.1f);
            yield return new WaitForSeconds(0.1f);
            Sprite.transform.DOLocalMoveY(2f, 0.1f);
            Sprite.transform.DOLocalMoveX(Random.Range(0, 1f) - 2, 0.1f);
            yield return new WaitForSeconds(0.1f);
        }

        Sprite.transform.DOLocalMoveY(0, 0.2f);
        yield return new WaitForSeconds(0.2f);
        _dirt.Stop();
        OnEnd();
    }

    /// <summary>
    /// The dirt disappears at the start of scrubbing, not at the end.
    /// </summary>
    private void OnStart()
    {
        var component = (RadioComponent) CurrentBreakable;
        component.HideDirt();
    }

    /// <summary>
    /// Unfreezes and sets Idle before Fixed and Release; the component is read again from
    /// CurrentBreakable, which stays set because CheckFocus cleared InFocus.
    /// </summary>
    private void OnEnd()
    {
        var component = (RadioComponent) CurrentBreakable;

        IsFreeze = false;
        ChangeState(ToolState.Idle);
        component.Fixed();
        Release();
    }

    protected override void Update()
    {
        // base.Update already runs the Broken/Installed focus pass; this pass repeats the raycast
        // so Dirty targets can gain focus.
        base.Update();
        if (ToolState != ToolState.InDrag)
            return;


        Debug.DrawLine(InteractivPoint.position, InteractivPoint.position + Vector3.forward,
            Color.white, 50f);
        var hits =
            Physics.RaycastAll(InteractivPoint.position, Vector3.forward, 200f).OrderBy(h => h.distance).ToList();

        if (hits == null || hits.Count == 0 || hits[0].collider == null)
        {
            MissingFocus();
            return;
        }

        var breakable = hits[0].collider.GetComponent<BaseBreakable>();
        if (breakable == null ||
            breakable.FixingToolId != ToolId)
        {
            MissingFocus();
            return;
        }

        // A Dirty target gains focus only when nothing is focused yet.
        if (breakable.State == BreakState.Dirty && !InFocus)
        {
            CurrentBreakable = breakable;
            SetFocus();
        }
        if (CurrentBreakable != breakable)
        {
            MissingFocus();
        }
    }
}
