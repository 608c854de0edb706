// Stand-in for the Spine runtime (spine-csharp's AnimationState and spine-unity's SkeletonGraphic). There
// is no skeleton data: an animation completes on the first frame step after it is set, and a looping one
// completes again every frame.
using System.Collections.Generic;
using UnityEngine;

namespace Spine
{
    public sealed class TrackEntry
    {
        internal readonly bool loop;
        internal readonly int frame = EngineLoop.frame;

        internal TrackEntry(bool loop)
        {
            this.loop = loop;
        }
    }

    public class AnimationState
    {
        public delegate void TrackEntryDelegate(TrackEntry trackEntry);

        private readonly SortedDictionary<int, TrackEntry> tracks = new SortedDictionary<int, TrackEntry>();

        public event TrackEntryDelegate Complete;

        // 0 pauses the animations.
        public float TimeScale { get; set; } = 1;

        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            TrackEntry entry = new TrackEntry(loop);
            tracks[trackIndex] = entry;
            return entry;
        }

        // Called by EngineLoop.Step.
        internal void Update()
        {
            if (TimeScale == 0)
            {
                return;
            }
            foreach (KeyValuePair<int, TrackEntry> track in new List<KeyValuePair<int, TrackEntry>>(tracks))
            {
                if (track.Value.frame < EngineLoop.frame)
                {
                    if (!track.Value.loop)
                    {
                        tracks.Remove(track.Key);
                    }
                    Complete?.Invoke(track.Value);
                }
            }
        }
    }
}

namespace Spine.Unity
{
    public class SkeletonGraphic : MonoBehaviour
    {
        public Spine.AnimationState AnimationState { get; } = new Spine.AnimationState();
    }
}
