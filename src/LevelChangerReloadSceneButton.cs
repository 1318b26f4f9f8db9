/*
 * Button that reloads the active scene by passing LevelChanger's CurrentLevel back to
 * StartLoadLevel.
 */
using UnityEngine;
using Zenject;

public class LevelChangerReloadSceneButton : AbstractButton
{
	[Inject] private readonly LevelChanger _levelChanger;

	[SerializeField] private bool _withLoadScreen = true;

	protected override void ButtonAction()
	{
		_levelChanger.StartLoadLevel(_levelChanger.CurrentLevel, _withLoadScreen);
	}
}
