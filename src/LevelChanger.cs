/*
 * Loads scenes by LevelId. StartLoadLevel blocks overlapping loads and may show the load screen,
 * waiting for it before LoadLevel records the previous scene and loads. The sceneLoaded handler
 * clears the block, hides any shown load screen and raises OnEndLoad.
 */
using System;
using UnityEngine.SceneManagement;
using Zenject;

public class LevelChanger
{
	/// <summary>
	/// Events start with empty handlers so they can be raised without subscribers.
	/// </summary>
	public event Action<LevelId> OnStartLoad = (LevelId levelId) => { };
	public event Action<LevelId> OnEndLoad = (LevelId levelId) => { };
	public event Action OnLoadScreenHide = () => { };
	public event Action OnLoadScreenShow = () => { };

	[InjectOptional] private readonly LoadscreenManager _loadscreen;

	protected bool IsLoadingStarted;

	/// <summary>
	/// Scene names must match LevelId member names, or Enum.Parse throws.
	/// </summary>
	public LevelId CurrentLevel => (LevelId) Enum.Parse(typeof(LevelId), SceneManager.GetActiveScene().name);
	public LevelId PreviousScene { get; private set; }

	public LevelChanger()
	{
		SceneManager.sceneLoaded += OnLevelLoaded;
	}

	protected virtual void OnLevelLoaded(Scene scene, LoadSceneMode loadSceneMode)
	{
		IsLoadingStarted = false;

		if (_loadscreen != null && _loadscreen.IsLoadScreenShowed)
		{
			_loadscreen.Hide(()=>
			{
				OnLoadScreenHide();
			});
		}

		OnEndLoad(CurrentLevel);
	}

	public virtual void StartLoadLevel(LevelId level, bool withLoadScreen = true)
	{
		if (IsLoadingStarted)
		{
			return;
		}

		IsLoadingStarted = true;

		if (withLoadScreen)
		{
			// Raised even when no load screen manager is bound.
			OnLoadScreenShow();

			if (_loadscreen != null)
			{
				_loadscreen.Show(level, ()=>
				{
					LoadLevel(level);
				});
			}
			else
			{
				LoadLevel(level);
			}
		}
		else
		{
			LoadLevel(level);
		}
	}

	protected virtual void LoadLevel(LevelId levelId)
	{
		PreviousScene = CurrentLevel;
		OnStartLoad(levelId);

		SceneManager.LoadScene(levelId.ToString());
	}
}
