// Stand-in for DOTween's enums and delegates (DG.Tweening, DG.Tweening.Core): the values the scripts use.
namespace DG.Tweening
{
    public delegate void TweenCallback();
    public delegate void TweenCallback<in T>(T value);

    public enum Ease
    {
        Linear, OutSine, InOutSine, InQuad, OutQuad, InQuint, InCirc, OutCirc, InBack, OutBack
    }

    public enum LoopType { Restart, Yoyo }

    // Fast: shortest path per axis; FastBeyond360: the full euler difference; LocalAxisAdd: end is added around the local axes.
    public enum RotateMode { Fast, FastBeyond360, LocalAxisAdd }
}

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T value);
}
