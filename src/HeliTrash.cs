/*
 * Shows one branch picked at random from its list, turned by a random angle between 0 and 270
 * degrees, and stays frozen after Init. OnTrashedEnd releases the hold, marks the piece installed,
 * hides it and has the controller put the trash box away.
 */
using System.Collections.Generic;
using UnityEngine;

public class HeliTrash : BaseBreakable
{
    [SerializeField]
    private List<GameObject> _branches = new List<GameObject>();
    private BaseFixingTool _baseFixingTool;
    private bool _isCollideTrash;
    private TrashBox _trashBox;
    void Start()
    {
        GameObject branch = _branches.GetRandomItem();
        branch.transform.eulerAngles = new Vector3(0, 0, Random.Range(0f, 270f));
        branch.SetActive(true);
    }

    private void OnTrashedEnd()
    {
        IsHold = false;
        SetState(BreakState.Installion);
        gameObject.SetActive(false);
        FixingController.MoveTrashBox(false);
    }

    public override void Init(Camera newCamera)
    {
        base.Init(newCamera);
        IsFreeze = true;
    }
}
