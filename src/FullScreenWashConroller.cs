/*
 * Sets up a full-screen wash scene. It picks one game icon to show, creates a half-resolution
 * render texture that _renderCamera draws into and the brush material samples, and moves the brush
 * to the pointer each frame while touches exist. Start shows the dirt for one frame; at that
 * frame's end the camera moves and the canvas replaces the dirt. Debug builds also get a restart
 * button.
 */
using System.Collections.Generic;
using UnityEngine;
using Zenject;

public class FullScreenWashConroller : MonoBehaviour
{
    [Inject] private CheatPanel _cheatPanel;
    [Inject] LevelChanger _levelChanger;
    [SerializeField] Camera _renderCamera;
    [SerializeField] GameObject _dirt;
    [SerializeField] GameObject _canvas;
    [SerializeField] Transform _brush;
    [SerializeField] Camera _watcher;
    [SerializeField] MeshRenderer _meshBrush;
    [SerializeField] List<GameObject> _gameIcons;
    private RenderTexture _texture;

    private void Awake()
    {
        var iconIndex = Random.RandomRange(0, _gameIcons.Count);
        // Redraws until the index differs from the one stored last time, so the same icon is not
        // shown twice in a row. With one icon or none, the loop is skipped.
        while (_gameIcons.Count > 1 && PlayerPrefs.GetInt("lastGameIcon") == iconIndex)
        {
            iconIndex = Random.RandomRange(0, _gameIcons.Count);
        }

        PlayerPrefs.SetInt("lastGameIcon", iconIndex);

        for (int i = 0; i < _gameIcons.Count; i++)
        {
            _gameIcons[i].SetActive(i == iconIndex);
        }

        _texture = new RenderTexture(Screen.width / 2, Screen.height / 2, 0);
        _renderCamera.targetTexture = _texture;
        // sharedMaterial changes the material asset itself, so every renderer using it samples
        // this texture.
        _meshBrush.sharedMaterial.mainTexture = _texture;
    }

    private void OnDestroy()
    {
        // The texture is made for this scene only, so it goes with it.
        Destroy(_texture);
    }
    private void Start()
    {
        _dirt.SetActive(true);
        _canvas.SetActive(false);

        StartCoroutine(Init());
    }

    System.Collections.IEnumerator Init()
    {
        yield return new WaitForEndOfFrame();
        _renderCamera.transform.position = new Vector3(0, 30, 0);
        _dirt.SetActive(false);
        _canvas.SetActive(true);
    }

    private void Update()
    {
        if (Input.touchCount == 0)
            return;

        // The target point is 30 pixels above the pointer, at a depth 10 beyond the camera's
        // distance to z 0. A camera at z -10 gives a depth of 20.
        _brush.position = _watcher.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y + 30, -_watcher.transform.position.z + 10));
    }

    private void OnGUI()
    {
        if (!Debug.isDebugBuild)
            return;

        GUIStyle guiStyle = GUI.skin.GetStyle("Button");
        guiStyle.fontSize = _cheatPanel.FontSize;

        if (GUI.Button(_cheatPanel.CustomButtonPos, "Restart", guiStyle))
        {
            _levelChanger.StartLoadLevel(_levelChanger.CurrentLevel, true);
        }
    }
}
