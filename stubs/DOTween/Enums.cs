// Stand-in for DOTween's enums (the real DG.Tweening library cannot run here): the ease, loop,
// rotation and path options the game names, plus the sub-namespaces it imports without using.
namespace DG.Tweening
{
    /// <summary>Easing curves; every one has its usual formula in EaseFunctions.</summary>
    public enum Ease
    {
        Unset,
        Linear,
        InSine, OutSine, InOutSine,
        InQuad, OutQuad, InOutQuad,
        InCubic, OutCubic, InOutCubic,
        InQuart, OutQuart, InOutQuart,
        InQuint, OutQuint, InOutQuint,
        InExpo, OutExpo, InOutExpo,
        InCirc, OutCirc, InOutCirc,
        InElastic, OutElastic, InOutElastic,
        InBack, OutBack, InOutBack,
        InBounce, OutBounce, InOutBounce
    }

    /// <summary>How a tween with several loops plays each new loop.</summary>
    public enum LoopType
    {
        /// <summary>Every loop starts again from the start value.</summary>
        Restart,
        /// <summary>Every second loop plays backwards.</summary>
        Yoyo,
        /// <summary>Every loop continues from where the previous one ended.</summary>
        Incremental
    }

    /// <summary>How a rotation tween reaches its end angles.</summary>
    public enum RotateMode
    {
        /// <summary>Shortest way to the end angles (never more than 180 degrees per axis).</summary>
        Fast,
        /// <summary>Straight from the start to the end angles, even beyond 360 degrees.</summary>
        FastBeyond360,
        /// <summary>The given angles are added to the world rotation.</summary>
        WorldAxisAdd,
        /// <summary>The given angles are added to the local rotation, around the object's own axes.</summary>
        LocalAxisAdd
    }

    /// <summary>How a path goes through its waypoints.</summary>
    public enum PathType
    {
        Linear,
        CatmullRom
    }

    /// <summary>Orientation mode of a path (kept, not used: path tweens never orient the object here).</summary>
    public enum PathMode
    {
        Ignore,
        Full3D,
        TopDown2D,
        Sideways2D
    }

    /// <summary>Axis locks of a path tween (kept, not applied).</summary>
    public enum AxisConstraint
    {
        None = 0,
        X = 2,
        Y = 4,
        Z = 8,
        W = 16
    }
}

namespace DG.Tweening.Core.Easing
{
    // Imported by the game's files; nothing in it is used.
    internal static class EasingNamespace
    {
    }
}

namespace DG.Tweening.Plugins
{
    // Imported by the game's files; nothing in it is used.
    internal static class PluginsNamespace
    {
    }
}

namespace DG.Tweening.Plugins.Options
{
    // Imported by the game's files; nothing in it is used.
    internal static class PluginsOptionsNamespace
    {
    }
}
