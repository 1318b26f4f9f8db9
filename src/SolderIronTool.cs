/*
 * Soldering repair. It fades in the hot tip, starts smoke and sound, and after 0.5 s hides solder
 * on a Broken component or shows it otherwise. After another 0.5 s it cools the tip, stops the
 * smoke, returns to Idle, calls Grab or Fixed, and releases the tool.
 */
using System.Collections;
using UnityEngine;

public class SolderIronTool : BaseFixingTool
{
    [SerializeField] private SpriteRenderer _hotTip;
    [SerializeField] private ParticleSystem _smoke;

    protected override IEnumerator Work()
    {
        StartCoroutine(base.Work());
        var component = (RadioComponent) CurrentBreakable;

        _hotTip.SetAlpha(1f, 0.3f, null);
        _smoke.Play();

        _soundManager.PlaySfx("s_boardRepair_tool_soldering", "", null, false, false);
        yield return new WaitForSeconds(0.5f);

        if (component.State == BreakState.Broken)
            component.HideSolder();
        else
            component.ShowSolder();
        
        yield return new WaitForSeconds(0.5f);
        _hotTip.SetAlpha(0f, 0.25f, null);
        _smoke.Stop();

        IsFreeze = false;
        ChangeState(ToolState.Idle);

        if (component.State == BreakState.Broken)
            component.Grab();
        else
            component.Fixed();
        Release();
    }
}
