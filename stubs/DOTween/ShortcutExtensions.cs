// Stand-in for DOTween's ShortcutExtensions: the Transform shortcuts the game calls.
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>
    /// Unlike DOTween's DOMove, this one takes no snapping argument.
    /// </summary>
    public static class ShortcutExtensions
    {
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration) =>
            new Vector3Tweener(target, () => target.position, v => target.position = v, endValue, duration);

        public static Tweener DOScale(this Transform target, float endValue, float duration) =>
            new Vector3Tweener(target, () => target.localScale, v => target.localScale = v, new Vector3(endValue, endValue, endValue), duration);
    }
}
