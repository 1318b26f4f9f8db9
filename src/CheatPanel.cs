/*
 * In debug builds only, draws an IMGUI cheat overlay: a side panel that slides in from the left or
 * right edge, and an upper panel that slides down to show a console, a level list, a popup list or
 * a settings grid. Panel positions are integer fields animated by DOTween and read on each OnGUI
 * pass, so drawing follows the tweens directly. The open flags pick what OnGUI draws. FixedUpdate
 * turns tk2d input off while a table panel is up, and settings persist in PlayerPrefs under
 * Cheat.* keys.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using Localization;
using UnityEngine;
using Zenject;

public class CheatPanel : MonoBehaviour
{
    /// <summary>
    /// _cheatPanelOrigin is the side panel's x. It starts a quarter screen-height left of the
    /// screen, the panel's own width, which is the hidden spot for a left anchor.
    /// </summary>
    private int _cheatPanelOrigin = -Screen.height / 4;
    /// <summary>
    /// _upperPanelOrigin is the upper panel's y: -H/2 hides it above the screen and 0 shows it
    /// fully.
    /// </summary>
    private int _upperPanelOrigin = -Screen.height / 2;

    /// <summary>
    /// In debug builds SetScreenParams overwrites both values from the screen height.
    /// </summary>
    public int BtnHeight;
    public int FontSize;

    [Inject] private readonly IDebugService _debug;
    [Inject] private readonly ILocalizationController _localizationController;
    [Inject] private readonly ISystemDialogService _systemDialogService;
    [Inject] private readonly LevelChanger _levelChanger;
    [Inject] private readonly PopupManager _popupManager;
    [Inject] private readonly AppTimeCounterService _timeService;

    /// <summary>
    /// Screen size is read once when the component is created, and all layout math uses these
    /// copies.
    /// </summary>
    private int _scrH = Screen.height;
    private int _scrW = Screen.width;
    /// <summary>
    /// FillTable draws its background box this many times, stacked on top of each other.
    /// </summary>
    private int _transparentLevel = 1;

    /// <summary>
    /// Set from Debug.isDebugBuild on enable. It gates logging and all drawing.
    /// </summary>
    private bool _isCheat;
    /// <summary>
    /// Mirrors Cheat.IsInjectEditorStore and picks the store label in the settings grid.
    /// </summary>
    private bool _editorIAP;

    private List<Texture> _iphTextures = new List<Texture>();

    private bool _consoleActive;
    private bool _scenePanelActive;
    private bool _cheatPanelActive;
    private bool _popupPanelActive;
    private bool _settingsPanelActive;

    private bool _isPortrait;
    private bool _isLeftAnchor;
    private bool _isDrawBanner = true;

    /// <summary>
    /// Holds a smoothed frame time rather than Unity's raw value, and Update moves it toward each
    /// new frame's delta.
    /// </summary>
    private float deltaTime;
    private int _uiIntent;
    private int _currentAnchor;
    private bool _isIphoneX;
    private int _angleSize;
    private int _earSizeY;
    private int _fps;

    private List<string> _levels;
    private List<string> _popups;

    /// <summary>
    /// Console lines, newest last. OnGUI reads the last entry on every pass, and InitLogConsole's
    /// three header lines fill the list before the first draw.
    /// </summary>
    private readonly List<string> _logList = new List<string>();

    /// <summary>
    /// The slot below the fourth side-panel button, Open popup, with the same x, width and height,
    /// so it moves with the panel's slide.
    /// </summary>
    public Rect CustomButtonPos => new Rect(
        _cheatPanelOrigin + BtnHeight / 8,
        _scrH / 6 + BtnHeight / 2 + BtnHeight * 4,
        _scrH / 4 - BtnHeight / 4,
        BtnHeight - BtnHeight / 8);

    /// <summary>
    /// Leaves out the settings panel, so the fps label turns white only for the console, level and
    /// popup panels.
    /// </summary>
    private bool IsAnyPanelActive => _consoleActive || _scenePanelActive || _popupPanelActive;

    public string Log
    {
        get
        {
            // GenerateLog keeps the list at 20 as messages come; the header lines an enable adds
            // are trimmed here, one per read.
            if (_logList.Count > 20) _logList.RemoveAt(0);

            // Needs at least one line, because the last line is added by index Count - 1 with no
            // trailing newline; the lines "a", "b", "c" give "a\nb\nc".
            var log = "";
            for (var i = 0; i < _logList.Count - 1; i++)
                log += _logList[i] + "\n";

            log += _logList[_logList.Count - 1];
            return log;
        }
    }

    /// <summary>
    /// While a level, popup or settings table is shown, tk2d UI input stays off; the console leaves
    /// it on. The flag is written only when it has to change.
    /// </summary>
    void FixedUpdate()
    {
        if (_scenePanelActive || _popupPanelActive || _settingsPanelActive)
        {
            if (tk2dUIManager.Instance.InputEnabled) tk2dUIManager.Instance.InputEnabled = false;
        }
        else if (tk2dUIManager.Instance.InputEnabled == false)
        {
            tk2dUIManager.Instance.InputEnabled = true;
        }
    }

    void OnEnable()
    {
        // In other builds nothing is set up and OnGUI returns at once.
        _isCheat = Debug.isDebugBuild;

        if (_isCheat)
        {
            InitLogConsole();

            InitGameEnums();

            SetScreenParams();

            // init first launch config
            if (PlayerPrefs.GetInt("Cheat.IsNotFirstLauch") == 1)
                LoadCheatConfig();
            else
                LoadDefaultConfig();
        }
    }

    /// <summary>
    /// Table labels are the enum names, so CellClick can turn a clicked label back into its enum
    /// with Enum.Parse.
    /// </summary>
    private void InitGameEnums()
    {
        _levels = Enum.GetNames(typeof(LevelId)).ToList();
        _popups = Enum.GetNames(typeof(PopupId)).ToList();
    }

    /// <summary>
    /// Seeds three header lines and subscribes to debug messages, and OnDisable removes that
    /// subscription.
    /// </summary>
    private void InitLogConsole()
    {
        _logList.Add("Example Studio");

        _logList.Add("Device language: " + _localizationController.CurrentLanguageCode);
        var appVersion = _localizationController.GetText("Common.AppName") + " " +
                         $"v {Application.version}({BuildVersionHolder.GetVersion()})";
        _logList.Add(PaintTxt(appVersion, Color.black));

        _debug.OnLog += LogMessage;
    }

    /// <summary>
    /// Wraps text in a rich-text colour tag from the colour's hex RGB: Color.black gives
    /// &lt;color=#000000&gt;value&lt;/color&gt;.
    /// </summary>
    string PaintTxt(string value, Color color) => "<color=#" + ColorUtility.ToHtmlStringRGB(color) + ">" + value +
                                                  "</color>";

    private void SetScreenParams()
    {
        // Example: height 1920 gives BtnHeight 226 and a portrait FontSize of 48.
        BtnHeight = (int) (_scrH * 1.3f / 11);
        // Orientation comes from the live screen size, while layout uses the _scrH and _scrW
        // copies.
        _isPortrait = Screen.width < Screen.height;
        // Landscape uses a larger fraction of the shorter height: a height of 1080 gives FontSize
        // 42.
        if (_isPortrait)
            FontSize = (int) (_scrH * 0.025f);
        else
            FontSize = (int) (_scrH * 0.039f);

        _iphTextures.Add(Resources.Load<Texture2D>("iph1"));
        _iphTextures.Add(Resources.Load<Texture2D>("iph5"));

        _angleSize = _scrH * 11 / 100;
        _earSizeY = _scrH * 58 / 100;
    }

    /// <summary>
    /// Restores the saved toggles. The stored anchor picks the side panel's hidden start x: -H/4
    /// past the left edge or _scrW past the right edge.
    /// </summary>
    private void LoadCheatConfig()
    {
        _isDrawBanner = PlayerPrefs.GetInt("Cheat.IsDrawBanner") == 1;
        _isIphoneX = PlayerPrefs.GetInt("Cheat.IsiPhoneX") == 1;
        _editorIAP = PlayerPrefs.GetInt("Cheat.IsInjectEditorStore") == 1;
        _currentAnchor = PlayerPrefs.GetInt("Cheat.PanelAnchor");
        _isLeftAnchor = PlayerPrefs.GetInt("Cheat.IsLeftAnchor") == 1;

        _cheatPanelOrigin = _isLeftAnchor ? -_scrH / 4 : _scrW;
    }

    /// <summary>
    /// Sets the first-launch flag so later enables load saved values, and defaults to a left anchor
    /// with banner and iPhoneX off. _cheatPanelOrigin keeps its initial value, which is already the
    /// hidden spot for a left anchor.
    /// </summary>
    private void LoadDefaultConfig()
    {
        PlayerPrefs.SetInt("Cheat.IsNotFirstLauch", 1);

        // Only portrait orientations store anchor 1. Otherwise Cheat.PanelAnchor is not written
        // and _currentAnchor stays 0.
        if (Screen.orientation == ScreenOrientation.Portrait ||
            Screen.orientation == ScreenOrientation.PortraitUpsideDown)
        {
            _currentAnchor = 1;
            PlayerPrefs.SetInt("Cheat.PanelAnchor", _currentAnchor);
        }

        _isDrawBanner = false;
        _isIphoneX = false;
        _isLeftAnchor = true;

        PlayerPrefs.SetInt("Cheat.IsLeftAnchor", 1);
    }

    void OnDisable()
    {
        // Removing a handler that was never added, as in non-debug builds, leaves a C# event
        // unchanged.
        _debug.OnLog -= LogMessage;
    }

    void LogMessage(string value)
    {
        if (_isCheat) GenerateLog(value);
    }

    void GenerateLog(string value)
    {
        // Messages tagged DEBUG_INAPP or DEBUG_ADS never reach the console.
        if (value.Contains("DEBUG_INAPP") || value.Contains("DEBUG_ADS"))
            return;
        _logList.Add(value);
        // Caps the list at 20 lines: with 20 stored, a 21st pushes out index 0.
        if (_logList.Count > 20) _logList.RemoveAt(0);
    }

    void Update()
    {
        // Each frame moves the average 10% toward the new delta. An average of 0.02 s with a 0.03
        // s frame gives 0.021 s, which is 47.6 fps and is shown as 48.
        deltaTime += (Time.deltaTime - deltaTime) * 0.1f;
        float frame = 1.0f / deltaTime;
        _fps = (int) Mathf.Ceil(frame);
    }

    /// <summary>
    /// A zero-duration SwitchCheatPanel snaps the side panel to the new anchor's shown or hidden x,
    /// chosen by _cheatPanelActive, and flips that flag.
    /// </summary>
    private void RefreshResolution()
    {
        SwitchCheatPanel(0);
    }

    void OnGUI()
    {
        if (!_isCheat)
            return;

        // The shared skin styles are edited in place on each pass, so later draws in the same pass
        // see these sizes.
        var boxStyle = GUI.skin.GetStyle("Box");
        boxStyle.fontSize = 10;
        boxStyle.alignment = TextAnchor.LowerLeft;

        var btnStyle = GUI.skin.GetStyle("Button");
        btnStyle.fontSize = FontSize;

        var logStyle = GUI.skin.GetStyle("label");
        logStyle.fontSize = (int) (FontSize * 0.85f);
        logStyle.alignment = TextAnchor.MiddleLeft;
        
        // FillCheatPanel returns early while any upper panel is open, so the side panel and an
        // upper panel are never drawn together.
        FillCheatPanel(boxStyle, logStyle, btnStyle);

        if (_scenePanelActive)
            FillTable(boxStyle, btnStyle, _levels);

        if (_popupPanelActive)
            FillTable(boxStyle, btnStyle, _popups);

        // CellClick matches these labels by substring (PlayerPrefs, store, Banner, iPhoneX,
        // Anchor), so the label text and those checks must change together.
        if (_settingsPanelActive)
            FillTable(boxStyle, btnStyle,
                new List<string>
                {
                    "Kill\nPlayerPrefs",
                    _editorIAP ? "Inject\nreal store" : "Inject\ncheat store",
                    _isDrawBanner ? "HideBanner" : "ShowBanner",
                    _isIphoneX ? "iPhoneX = ON" : "iPhoneX = OFF",
                    "Switch Anchor"
                });

        // Without the console, a thin strip at the top shows only the newest log line.
        if (_consoleActive)
            FillConsole(boxStyle, btnStyle);
        else
            GUI.Box(new Rect(0, -5, _scrW, _scrH / 24), _logList[_logList.Count - 1], logStyle);

        GUI.Box(new Rect(_scrW - _scrW / 20, 0, _scrW / 8, _scrH / 24),
            $"<color=#{ColorUtility.ToHtmlStringRGB(IsAnyPanelActive ? Color.white : Color.black)}>{_fps} fps</color>",
            logStyle);
    }

    void FillConsole(GUIStyle boxStyle, GUIStyle btnStyle)
    {
        var style = GUI.skin.GetStyle("Box");
        boxStyle.fontSize = (int) (FontSize * 0.8f);
        boxStyle.alignment = TextAnchor.LowerLeft;
        // The box starts at _upperPanelOrigin, and its height grows from 0 to half the screen as
        // the origin tweens from -H/2 to 0.
        GUI.Box(new Rect(0, _upperPanelOrigin, Screen.width, _upperPanelOrigin + (Screen.height / 2)), Log, style);
        Log.LogEditor(Color.gray);
        _logList.Count.ToString().LogEditor(Color.blue);

        // FillConsole runs only while _consoleActive is true, so the toggle passes false. The
        // panel then slides up and every flag clears when the slide ends.
        if (GUI.Button(new Rect(_scrW / 2 - BtnHeight, _upperPanelOrigin, BtnHeight * 2, BtnHeight), "Close",
            btnStyle))
            SwitchUpperPanel(.5f, !_consoleActive);
    }

    /// <summary>
    /// Draws at x = _cheatPanelOrigin a background a quarter screen-height wide and two-thirds
    /// tall, a title, the slide tab and four buttons stacked one BtnHeight apart.
    /// </summary>
    void FillCheatPanel(GUIStyle boxStyle, GUIStyle logStyle, GUIStyle btnStyle)
    {
        if (_scenePanelActive || _popupPanelActive || _consoleActive || _settingsPanelActive)
            return;

        int sideOrigin = _cheatPanelOrigin;
        int topOrigin = _scrH / 6;

        var style = GUI.skin.GetStyle("Box");
        style.fontSize = FontSize;
        GUI.Box(new Rect(
                sideOrigin,
                topOrigin,
                _scrH / 4,
                _scrH * 2 / 3),
            "", boxStyle);

        GUI.Box(
            new Rect(
                sideOrigin + _scrH / 24,
                topOrigin,
                _scrH / 4,
                BtnHeight / 2),
            "Cheat panel", logStyle);

        // The tab sits just past the panel's inner edge, right of it when anchored left and left
        // of it when anchored right, so it stays on screen while the panel is hidden.
        if (_isLeftAnchor)
        {
            if (GUI.Button(
                new Rect(
                    sideOrigin + _scrH / 4,
                    _scrH / 2 - _scrH / 10,
                    topOrigin / 2,
                    _scrH / 5),
                _cheatPanelActive ? "<" : ">", btnStyle))
                SwitchCheatPanel(.5f);
        }
        else
        {
            if (GUI.Button(
                new Rect(
                    sideOrigin - topOrigin / 2,
                    _scrH / 2 - _scrH / 10,
                    topOrigin / 2,
                    _scrH / 5),
                _cheatPanelActive ? ">" : "<", btnStyle))
                SwitchCheatPanel(.5f);
        }

        // Button k sits at topOrigin + BtnHeight/2 + k*BtnHeight. With H=1920, topOrigin is 320
        // and BtnHeight is 226, so Settings is at y 433 and Console at 659.
        if (GUI.Button(
            new Rect(
                sideOrigin + BtnHeight / 8,
                topOrigin + BtnHeight / 2,
                _scrH / 4 - BtnHeight / 4,
                BtnHeight - BtnHeight / 8),
            "Settings", btnStyle))
        {
            // Every menu button runs the same order: start the side-panel toggle, clear the panel
            // flags, start the upper-panel slide with the flag still false so it opens, then set
            // its own flag.
            SwitchCheatPanel(.2f);
            if (!_settingsPanelActive)
                SetOffPanels();
            SwitchUpperPanel(.5f, !_settingsPanelActive);
            if (!_settingsPanelActive)
                _settingsPanelActive = true;
        }

        if (GUI.Button(new Rect(
                sideOrigin + BtnHeight / 8,
                topOrigin + BtnHeight / 2 + BtnHeight,
                _scrH / 4 - BtnHeight / 4,
                BtnHeight - BtnHeight / 8),
            "Console", btnStyle))
        {
            SwitchCheatPanel(.2f);
            if (!_consoleActive)
                SetOffPanels();
            SwitchUpperPanel(.5f, !_consoleActive);
            if (!_consoleActive)
                _consoleActive = true;
        }

        if (GUI.Button(
            new Rect(
                sideOrigin + BtnHeight / 8,
                topOrigin + BtnHeight / 2 + BtnHeight * 2,
                _scrH / 4 - BtnHeight / 4,
                BtnHeight - BtnHeight / 8),
            "Change\nlevel", btnStyle))
        {
            SwitchCheatPanel(.2f);
            if (!_scenePanelActive)
                SetOffPanels();
            SwitchUpperPanel(.5f, !_scenePanelActive);
            if (!_scenePanelActive)
                _scenePanelActive = true;
        }

        if (GUI.Button(new Rect(
                sideOrigin + BtnHeight / 8,
                topOrigin + BtnHeight / 2 + BtnHeight * 3,
                _scrH / 4 - BtnHeight / 4,
                BtnHeight - BtnHeight / 8),
            "Open\npopup", btnStyle))
        {
            SwitchCheatPanel(.2f);
            if (!_popupPanelActive)
                SetOffPanels();
            SwitchUpperPanel(.5f, !_popupPanelActive);
            if (!_popupPanelActive)
                _popupPanelActive = true;
        }
    }

    /// <summary>
    /// Flips the stored anchor, reads it back into the field, then calls RefreshResolution after
    /// 0.1 s.
    /// </summary>
    void TurnAnchor()
    {
        PlayerPrefs.SetInt("Cheat.IsLeftAnchor", PlayerPrefs.GetInt("Cheat.IsLeftAnchor") == 1 ? 0 : 1);
        _isLeftAnchor = PlayerPrefs.GetInt("Cheat.IsLeftAnchor") == 1;

        Invoke(nameof(RefreshResolution), .1f);
    }

    /// <summary>
    /// Lays cells out row by row, 2 columns in portrait or 4 in landscape, over the top 75% of the
    /// screen at _upperPanelOrigin. CLOSE takes the last column of the row after the last full one.
    /// </summary>
    private void FillTable(GUIStyle boxStyle, GUIStyle btnStyle, List<string> cells)
    {
        int i = -1;
        int j = 0;
        int width = _isPortrait ? 2 : 4;
        // The division by 100 is integer division first: a height of 1920 gives 19 * 75 = 1425,
        // not 1440.
        int height = _scrH / 100 * 75;
        // Count/width + 1 rows, counting the close row. Five popups in portrait give 3 rows of 475
        // px at H=1920.
        int step = height / (cells.Count / width + 1);


        for (var opc = 1; opc <= _transparentLevel; opc++)
            GUI.Box(new Rect(0, _upperPanelOrigin, _scrW, height), " ", boxStyle);


        for (int index = 0; index < cells.Count; index++)
        {
            // i is the row and j the column. i starts at -1, so the first cell moves it to row 0.
            if (index % width == 0)
            {
                i++;
                j = 0;
            }

            if (GUI.Button(
                new Rect(j * Screen.width / width, _upperPanelOrigin + i * (height / (cells.Count / width + 1)),
                    Screen.width / width, height / (cells.Count / width + 1)), cells[index],
                btnStyle))
                CellClick(cells[index]);

            j++;
        }

        // Row Count/width is the close row, so five portrait cells put CLOSE at row 2, column 1,
        // beside the fifth cell.
        var closeCell = new Rect(Screen.width - Screen.width / width,
            _upperPanelOrigin + (cells.Count / width) * step,
            Screen.width / width,
            height / (cells.Count / width + 1));

        GUI.Box(closeCell, " ", boxStyle);
        if (GUI.Button(closeCell, "CLOSE", btnStyle))
            SwitchUpperPanel(.1f, false);
    }

    /// <summary>
    /// Settings labels work by substring. The Banner and iPhoneX toggles return and keep the grid
    /// open, and the other settings close it. Level and popup labels are parsed to their enum,
    /// acted on, and the panel slides away.
    /// </summary>
    private void CellClick(string value)
    {
        if (_settingsPanelActive)
        {
            // Deletes every saved key, Cheat.IsNotFirstLauch too, so the next enable takes the
            // first-launch path.
            if (value.Contains("PlayerPrefs")) PlayerPrefs.DeleteAll();
            if (value.Contains("store")) OnIapButtonClick();

            if (value.Contains("Anchor")) TurnAnchor();

            if (value.Contains("Banner"))
            {
                _isDrawBanner = !_isDrawBanner;
                PlayerPrefs.SetInt("Cheat.IsDrawBanner", _isDrawBanner ? 1 : 0);
                return;
            }

            if (value.Contains("iPhoneX"))
            {
                _isIphoneX = !_isIphoneX;
                PlayerPrefs.SetInt("Cheat.IsiPhoneX", _isIphoneX ? 1 : 0);
                return;
            }

            SwitchUpperPanel(.1f, false);
        }

        // The flags are still set here, since SetOffPanels runs only when the closing tween
        // completes.
        if (_scenePanelActive) _levelChanger.StartLoadLevel((LevelId) Enum.Parse(typeof(LevelId), value), true);

        if (_popupPanelActive) _popupManager.ShowPopup((PopupId) Enum.Parse(typeof(PopupId), value));

        SwitchUpperPanel(.1f, false);
    }

    /// <summary>
    /// Toggles the store choice and shows a one-button system dialog whose title and text depend on
    /// the new choice.
    /// </summary>
    void OnIapButtonClick()
    {
        // Writes the inverse of the old flag, which equals the flag after the flip below.
        PlayerPrefs.SetInt("Cheat.IsInjectEditorStore", _editorIAP ? 0 : 1);

        _editorIAP = !_editorIAP;

        var message = _editorIAP
            ? "Перезапустите приложение для применения настроек и совершайте бесплатные покупки"
            : "Перезапустите приложение для применения настроек";

        var title = _editorIAP
            ? "АКТИВИРОВАН EDITOR STORE"
            : "АКТИВИРОВАН РЕАЛЬНЫЙ МАГАЗИН";

        _systemDialogService.Show(new MobileSystemDialog(title, message,
            new List<MobileSystemDialogButton>
            {
                new MobileSystemDialogButton("OK", null)
            }));
    }

    private void SwitchCheatPanel(float delay)
    {
        // Left anchor slides between -H/4 (hidden) and 0. Right anchor slides between _scrW and
        // _scrW - H/4. _cheatPanelActive flips as the slide starts, so a press mid-tween turns
        // the panel back.
        if (_isLeftAnchor)
            DOTween.To(() => _cheatPanelOrigin, v => _cheatPanelOrigin = v,
                    _cheatPanelActive ? -_scrH / 4 : 0, delay);
        else
            DOTween.To(() => _cheatPanelOrigin, v => _cheatPanelOrigin = v,
                    _cheatPanelActive ? _scrW : _scrW - _scrH / 4, delay);
        _cheatPanelActive = !_cheatPanelActive;
    }

    /// <summary>
    /// Opening snaps the origin to -H/2 so the panel always slides in from fully hidden. Closing
    /// starts from the current spot, and the flags clear only at the end, so the panel stays drawn
    /// while it slides out.
    /// </summary>
    private void SwitchUpperPanel(float delay, bool state)
    {
        _upperPanelOrigin = state ? -_scrH / 2 : _upperPanelOrigin;

        if (state)
            DOTween.To(() => _upperPanelOrigin, v => _upperPanelOrigin = v, 0, delay);

        else
            DOTween.To(() => _upperPanelOrigin, v => _upperPanelOrigin = v, -_scrH / 2, delay)
                .OnComplete(SetOffPanels);
    }

    /// <summary>
    /// Clears only the four upper-panel flags and leaves _cheatPanelActive as it is.
    /// </summary>
    void SetOffPanels()
    {
        _popupPanelActive = false;
        _scenePanelActive = false;
        _consoleActive = false;
        _settingsPanelActive = false;
    }
}
