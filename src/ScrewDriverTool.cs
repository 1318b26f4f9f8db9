/*
 * Screwdriver repair. It hides the screws on a Broken component and shows them otherwise, then
 * blinks a rotation object while a sound plays. Afterwards it returns to Idle, calls Grab on a
 * broken component or Fixed on others, and releases the tool.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;

public class ScrewDriverTool : BaseFixingTool
{
    [SerializeField] private GameObject _rotObj;

    protected override IEnumerator Work()
    {
        StartCoroutine(base.Work());
        var component = (RadioComponent) CurrentBreakable;

        if (component.State == BreakState.Broken)
            component.HideScrews();
        else
            component.ShowScrews();
        
        _soundManager.PlaySfx("s_boardRepair_tool_screwdriver", "", null, true, false);
        for (int i = 0; i <= 10; i++)
        {
            _rotObj.SetActive(!_rotObj.activeSelf);
            yield return new WaitForSeconds(0.15f);
        }

        _soundManager.StopSound(SoundKeyType.key, "s_boardRepair_tool_screwdriver", 0.2f);
        _rotObj.SetActive(false);

        IsFreeze = false;
        ChangeState(ToolState.Idle);

        if (component.State == BreakState.Broken)
            component.Grab();
        else
            component.Fixed();
        Release();
        
    }
}
