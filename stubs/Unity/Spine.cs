// Stand-in for the Spine runtime's SkeletonGraphic: tracks which animation is set; durations come from a settable table (default 1 s).
using System.Collections.Generic;
using UnityEngine.UI;

namespace Spine
{
    public class Animation
    {
        public string Name { get; internal set; }
        public float Duration { get; internal set; }
    }

    public class SkeletonData
    {
        public Dictionary<string, float> Durations { get; } = new Dictionary<string, float>();

        /// <summary>
        /// An unknown name gives an Animation lasting 1 second here, unlike Spine, which returns
        /// null, so SetAnimation never fails on a bad name.
        /// </summary>
        public Animation FindAnimation(string animationName) =>
            new Animation { Name = animationName, Duration = Durations.TryGetValue(animationName, out var d) ? d : 1f };
    }

    public class Skeleton
    {
        public SkeletonData Data { get; } = new SkeletonData();

        public void SetToSetupPose() { }
    }

    public class TrackEntry
    {
        public Animation Animation { get; internal set; }
        public bool Loop { get; internal set; }
    }

    public class AnimationState
    {
        private readonly Dictionary<int, TrackEntry> _tracks = new Dictionary<int, TrackEntry>();
        internal SkeletonData data;

        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop) =>
            _tracks[trackIndex] = new TrackEntry { Animation = data.FindAnimation(animationName), Loop = loop };

        public TrackEntry GetCurrent(int trackIndex) => _tracks.TryGetValue(trackIndex, out var entry) ? entry : null;

        public void ClearTrack(int trackIndex) => _tracks.Remove(trackIndex);

        public void ClearTracks() => _tracks.Clear();

        /// <summary>
        /// Update and Apply do nothing here, and Apply always reports true.
        /// </summary>
        public void Update(float delta) { }

        public bool Apply(Skeleton skeleton) => true;
    }
}

namespace Spine.Unity
{
    public class SkeletonGraphic : Graphic
    {
        public SkeletonGraphic()
        {
            AnimationState = new AnimationState { data = Skeleton.Data };
        }

        public Skeleton Skeleton { get; } = new Skeleton();
        public AnimationState AnimationState { get; }

        // What the last drawn frame showed (track 0).
        public string CurrentAnimation { get; private set; }

        public void LateUpdate() => CurrentAnimation = AnimationState.GetCurrent(0)?.Animation.Name;
    }
}
