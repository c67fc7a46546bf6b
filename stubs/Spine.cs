// Stand-in for the Spine runtime (Spine, Spine.Unity): a SkeletonAnimation whose animations have no
// frames; each one plays for a fixed length of engine time (scaled by timeScale, so 0 holds it) and
// then raises Complete on its TrackEntry and on the AnimationState.
using UnityEngine;

namespace Spine
{
    public class TrackEntry
    {
        internal string name;
        internal bool loop;
        internal float time;

        public event AnimationState.TrackEntryDelegate Complete;

        internal void RaiseComplete() => Complete?.Invoke(this);
    }

    public class AnimationState
    {
        public delegate void TrackEntryDelegate(TrackEntry trackEntry);

        public event TrackEntryDelegate Complete;

        internal TrackEntry current;

        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            current = new TrackEntry { name = animationName, loop = loop };
            return current;
        }

        internal void Advance(float dt)
        {
            TrackEntry e = current;
            if (e == null || dt <= 0) return;
            e.time += dt;
            if (e.time + 1e-4f < Unity.SkeletonAnimation.AnimationLength) return;
            if (e.loop) e.time = 0;
            else current = null;
            e.RaiseComplete();
            Complete?.Invoke(e);
        }
    }
}

namespace Spine.Unity
{
    public class SkeletonAnimation : MonoBehaviour
    {
        /// <summary>How long every animation plays, in seconds of engine time at timeScale 1.</summary>
        internal const float AnimationLength = 1f;

        [System.NonSerialized]
        public AnimationState state = new AnimationState();
        public float timeScale = 1;

        public AnimationState AnimationState => state;

        void Update() => state.Advance(Time.deltaTime * timeScale);
    }
}
