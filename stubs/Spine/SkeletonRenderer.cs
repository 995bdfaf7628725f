// Stand-in for Spine's runtime types the game names: skeleton components that hold their data asset and draw nothing.
using UnityEngine;

namespace Spine.Unity
{
    public class SkeletonDataAsset : ScriptableObject { }

    public class SkeletonRenderer : MonoBehaviour
    {
        public SkeletonDataAsset skeletonDataAsset;
    }

    [RequireComponent(typeof(Animator))]
    public class SkeletonMecanim : SkeletonRenderer { }
}
