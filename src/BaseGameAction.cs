/*
 * Serializable record of a target level and its progress state. New instances start in Init, and
 * StartAction passes the stored level to the injected LevelChanger to begin loading.
 */
using System;
using UnityEngine;
using Zenject;

[Serializable]
public class BaseGameAction
{
    public LevelId GetLevel => LevelId;

    [SerializeField]
    protected LevelId LevelId;

    [SerializeField]
    public ActionState State;

    private readonly LevelChanger _levelChanger;

    public BaseGameAction(LevelId levelId, LevelChanger levelChanger)
    {
        LevelId = levelId;
        _levelChanger = levelChanger;
        State = ActionState.Init;
    }

    public void StartAction()
    {
        "ChangeLevel BaseGameAction".LogEditor(Color.yellow);
        _levelChanger.StartLoadLevel(LevelId);
    }
}
