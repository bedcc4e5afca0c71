// Stand-in for Spine.Unity (spine-unity): SkeletonDataAsset and the SkeletonAnimation component,
// state only. A skeleton and an animation state exist once data is assigned and initialized; on a
// blank scene the serialized skeletonDataAsset gets a blank asset, so Awake initializes one.
using UnityEngine;

namespace Spine.Unity
{
    // A ScriptableObject asset in the real package; the engine stand-in has no ScriptableObject.
    public class SkeletonDataAsset : Object
    {
        // Nothing is cached from the data, so there is nothing to clear.
        public void Clear() { }
    }

    public class SkeletonAnimation : MonoBehaviour
    {
        public SkeletonDataAsset skeletonDataAsset;
        Skeleton skeleton;

        public Spine.AnimationState AnimationState { get; private set; }
        public Skeleton Skeleton { get { Initialize(false); return skeleton; } }

        void Awake() { Initialize(false); }

        public void Initialize(bool overwrite, bool quiet = false)
        {
            if (skeleton != null && !overwrite) return;
            skeleton = null;
            AnimationState = null;
            if (skeletonDataAsset == null) return;
            skeleton = new Skeleton();
            AnimationState = new Spine.AnimationState();
        }

        public void ClearState() { AnimationState?.ClearTracks(); }
    }
}
