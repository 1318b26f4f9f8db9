// Stand-in for 2D Toolkit's sprites, text mesh and sprite animator (the real package cannot run
// here): plain components that keep colour, sprite name, text and clip name; nothing is drawn.
using UnityEngine;

/// <summary>Base of tk2d sprites.</summary>
public abstract class tk2dBaseSprite : MonoBehaviour
{
    /// <summary>Anchor points (also used by tk2dCameraAnchor).</summary>
    public enum Anchor
    {
        LowerLeft,
        LowerCenter,
        LowerRight,
        MiddleLeft,
        MiddleCenter,
        MiddleRight,
        UpperLeft,
        UpperCenter,
        UpperRight
    }

    public Color color { get; set; } = Color.white;

    /// <summary>Name of the sprite last set with SetSprite (null until then, unless the host sets it).</summary>
    public string CurrentSpriteName { get; set; }

    /// <summary>Switches to the named sprite of the collection; always found here.</summary>
    public bool SetSprite(string spriteName)
    {
        CurrentSpriteName = spriteName;
        return true;
    }
}

public class tk2dSprite : tk2dBaseSprite
{
}

public class tk2dSlicedSprite : tk2dBaseSprite
{
}

/// <summary>Text drawn with a tk2d font.</summary>
public class tk2dTextMesh : MonoBehaviour
{
    private string _text = string.Empty;

    public string text
    {
        get { return _text; }
        set { _text = value ?? string.Empty; }
    }

    public Color color { get; set; } = Color.white;

    /// <summary>Rebuilds the mesh in the real package; nothing to do here.</summary>
    public void Commit()
    {
    }
}

/// <summary>Plays sprite animation clips by name.</summary>
public class tk2dSpriteAnimator : MonoBehaviour
{
    /// <summary>Name of the clip last started with Play (null until then).</summary>
    public string CurrentClipName { get; private set; }

    /// <summary>True after Play until Stop.</summary>
    public bool Playing { get; private set; }

    public void Play(string name)
    {
        CurrentClipName = name;
        Playing = true;
    }

    public void Stop()
    {
        Playing = false;
    }
}
