/*
 * Draws a smoothed frame time and FPS at the bottom-left of the screen, with the text height set
 * to 2% of the screen height.
 */
using UnityEngine;

public class ApplicationDebug : MonoBehaviour
{
    private const float TextScaleCoef = 0.02f;

    private float _deltaTime;

    private void Update()
    {
        // Moving average: each frame moves the estimate 10% toward the latest frame time, e.g.
        // 0.016 + (0.033 - 0.016) * 0.1 = 0.0177.
        _deltaTime += (Time.unscaledDeltaTime - _deltaTime) * 0.1f; 
    }

    private void OnGUI()
    {
        int w = Screen.width, h = Screen.height;
 
        var rect = new Rect(0, h * 0.98f, w, h * TextScaleCoef);
        var style = new GUIStyle();
 
        style.alignment = TextAnchor.UpperLeft;
        style.fontSize = Mathf.RoundToInt(h * TextScaleCoef);
        style.normal.textColor = new Color (1f, 1f, 1f);
        
        var deltaTime = _deltaTime * 1000f;
        var fps = 1f / _deltaTime;
        
        var text = $"{deltaTime:0.0} ms ({fps:0.} fps)";
        GUI.Label(rect, text, style);
    }
}
