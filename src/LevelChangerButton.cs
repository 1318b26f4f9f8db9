/*
 * Button that starts loading its inspector-chosen level through the shared LevelChanger, with or
 * without the load screen; subclasses can override LoadLevel.
 */
using UnityEngine;
using Zenject;

public class LevelChangerButton : AbstractButton
{
	[Inject] private readonly LevelChanger _levelChanger;

	[SerializeField] private LevelId _levelId;
	[SerializeField] private bool _withLoadScreen = true;

	public LevelId LevelId => _levelId;

	protected override void ButtonAction()
	{
		LoadLevel();
	}

	protected virtual void LoadLevel()
	{
		_levelChanger.StartLoadLevel(_levelId, _withLoadScreen);
	}
}
