// Stand-in for DOTween (DG.Tweening): the enums, callback delegates and small value types the game names.
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>Ease curves, in DOTween's order (the enum is also set from the inspector, so every standard curve is here).</summary>
    public enum Ease
    {
        Unset, Linear,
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

    public enum LoopType { Restart, Yoyo, Incremental }

    public enum RotateMode { Fast, FastBeyond360 }

    public enum PathType { Linear, CatmullRom }

    /// <summary>Only Full3D is used: a path tween moves the position and leaves the rotation alone.</summary>
    public enum PathMode { Full3D = 1 }

    public delegate void TweenCallback();

    public delegate void TweenCallback<in T>(T value);

    /// <summary>A pair of colours, the start and end colour of a LineRenderer.</summary>
    public struct Color2
    {
        public Color ca, cb;

        public Color2(Color ca, Color cb) { this.ca = ca; this.cb = cb; }
    }
}

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();

    public delegate void DOSetter<in T>(T pNewValue);
}

namespace DG.Tweening.Plugins.Options
{
    /// <summary>How a path tween draws its curve (a game file imports this namespace).</summary>
    public struct PathOptions
    {
        internal PathType type;
        internal int resolution;
    }
}
