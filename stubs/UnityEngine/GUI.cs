// Stand-in for Unity's immediate-mode GUI (GUI, GUIStyle, GUIStyleState, GUISkin, GUIContent, TextAnchor,
// FontStyle). It is a stand-in: nothing is drawn. GUI.Button returns true once for each press the host queued
// with GUI.QueuePress(label); the labels of the buttons, boxes and labels drawn in the last OnGUI pass are kept
// for the host to read. Each frame, on EngineHost.LateTick, OnGUI is called on every active and enabled
// MonoBehaviour that declares it.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TextAnchor
    {
        UpperLeft = 0,
        UpperCenter = 1,
        UpperRight = 2,
        MiddleLeft = 3,
        MiddleCenter = 4,
        MiddleRight = 5,
        LowerLeft = 6,
        LowerCenter = 7,
        LowerRight = 8,
    }

    public enum FontStyle
    {
        Normal = 0,
        Bold = 1,
        Italic = 2,
        BoldAndItalic = 3,
    }

    public class GUIStyleState
    {
        public Color textColor { get; set; } = Color.black;
        public Texture2D background { get; set; }
    }

    public sealed class GUIStyle
    {
        public GUIStyle()
        {
        }

        public GUIStyle(GUIStyle other)
        {
            if (other == null)
            {
                return;
            }
            name = other.name;
            fontSize = other.fontSize;
            fontStyle = other.fontStyle;
            alignment = other.alignment;
            wordWrap = other.wordWrap;
            richText = other.richText;
            normal = new GUIStyleState { textColor = other.normal.textColor, background = other.normal.background };
        }

        public string name { get; set; } = string.Empty;
        public int fontSize { get; set; }
        public FontStyle fontStyle { get; set; }
        public TextAnchor alignment { get; set; } = TextAnchor.UpperLeft;
        public bool wordWrap { get; set; }
        public bool richText { get; set; } = true;
        public GUIStyleState normal { get; set; } = new GUIStyleState();
        public GUIStyleState hover { get; set; } = new GUIStyleState();
        public GUIStyleState active { get; set; } = new GUIStyleState();
    }

    public class GUIContent
    {
        public GUIContent()
        {
        }

        public GUIContent(string text)
        {
            this.text = text;
        }

        public string text { get; set; } = string.Empty;
        public string tooltip { get; set; } = string.Empty;
        public Texture image { get; set; }
    }

    /// <summary>A skin whose styles are made on first use, by name (case-insensitive).</summary>
    public sealed class GUISkin : Object
    {
        private readonly Dictionary<string, GUIStyle> _styles = new Dictionary<string, GUIStyle>(StringComparer.OrdinalIgnoreCase);

        public GUIStyle button { get { return GetStyle("button"); } }
        public GUIStyle box { get { return GetStyle("box"); } }
        public GUIStyle label { get { return GetStyle("label"); } }
        public GUIStyle textField { get { return GetStyle("textfield"); } }
        public GUIStyle toggle { get { return GetStyle("toggle"); } }

        public GUIStyle GetStyle(string styleName)
        {
            string key = styleName ?? string.Empty;
            if (!_styles.TryGetValue(key, out GUIStyle style))
            {
                style = new GUIStyle { name = key };
                _styles[key] = style;
            }
            return style;
        }
    }

    public static class GUI
    {
        private static readonly List<string> Presses = new List<string>();
        private static readonly List<string> Buttons = new List<string>();
        private static readonly List<string> Texts = new List<string>();
        private static GUISkin _skin;

        public static GUISkin skin
        {
            get { return _skin ?? (_skin = new GUISkin { name = "DefaultSkin" }); }
            set { _skin = value; }
        }

        public static Color color { get; set; } = Color.white;
        public static Color backgroundColor { get; set; } = Color.white;
        public static bool enabled { get; set; } = true;
        public static int depth { get; set; }

        // ------------------------------------------------------------ drawing calls

        public static bool Button(Rect position, string text) { return Press(text); }
        public static bool Button(Rect position, string text, GUIStyle style) { return Press(text); }
        public static bool Button(Rect position, GUIContent content) { return Press(content != null ? content.text : null); }
        public static bool Button(Rect position, GUIContent content, GUIStyle style) { return Press(content != null ? content.text : null); }

        public static void Box(Rect position, string text) { Texts.Add(text ?? string.Empty); }
        public static void Box(Rect position, string text, GUIStyle style) { Texts.Add(text ?? string.Empty); }
        public static void Label(Rect position, string text) { Texts.Add(text ?? string.Empty); }
        public static void Label(Rect position, string text, GUIStyle style) { Texts.Add(text ?? string.Empty); }

        // ------------------------------------------------------------ host API

        /// <summary>The next GUI.Button drawn with this label (text or GUIContent.text) returns true, once.</summary>
        public static void QueuePress(string label)
        {
            Presses.Add(label ?? string.Empty);
        }

        /// <summary>Labels of the buttons drawn in the last OnGUI pass.</summary>
        public static IReadOnlyList<string> DrawnButtons { get { return Buttons.ToArray(); } }

        /// <summary>Texts of the boxes and labels drawn in the last OnGUI pass.</summary>
        public static IReadOnlyList<string> DrawnTexts { get { return Texts.ToArray(); } }

        /// <summary>Presses queued and not yet taken by a button.</summary>
        public static int PendingPresses { get { return Presses.Count; } }

        internal static void Hook()
        {
            EngineHost.LateTick += RunOnGui;
            EngineHost.Resetting += OnResetting;
        }

        private static bool Press(string label)
        {
            string text = label ?? string.Empty;
            Buttons.Add(text);
            int index = Presses.IndexOf(text);
            if (index < 0 || !enabled)
            {
                return false;
            }
            Presses.RemoveAt(index);
            return true;
        }

        private static void OnResetting()
        {
            Presses.Clear();
            Buttons.Clear();
            Texts.Clear();
            _skin = null;
            color = Color.white;
            backgroundColor = Color.white;
            enabled = true;
            depth = 0;
        }

        /// <summary>One OnGUI pass over the running, enabled behaviours (those that declare OnGUI answer).</summary>
        private static void RunOnGui()
        {
            Buttons.Clear();
            Texts.Clear();
            foreach (MonoBehaviour behaviour in Object.FindObjectsOfType<MonoBehaviour>())
            {
                if (behaviour == null || !behaviour.isActiveAndEnabled || !behaviour.EnabledFired || !behaviour.gameObject.IsRunning)
                {
                    continue;
                }
                MessageDispatcher.Send(behaviour, "OnGUI");
            }
        }
    }
}
