// Stand-in for the Spine runtime (spine-csharp): skeleton, skin and animation state as state only;
// the animation and skin set are recorded, nothing is posed or drawn.
using System.Collections.Generic;

namespace Spine
{
    public class Skin
    {
        public Skin(string name) { Name = name; }
        public string Name { get; }
        public override string ToString() { return Name; }
    }

    public class Skeleton
    {
        public Skin Skin { get; set; }
        public void SetSkin(Skin newSkin) { Skin = newSkin; }
        // No skeleton data to look the name up in: the skin set is a blank one of that name.
        public void SetSkin(string skinName) { Skin = skinName == null ? null : new Skin(skinName); }
    }

    public class Animation
    {
        public Animation(string name) { Name = name; }
        public string Name { get; }
        public override string ToString() { return Name; }
    }

    public class TrackEntry
    {
        public int TrackIndex { get; internal set; }
        public Animation Animation { get; internal set; }
        public bool Loop { get; set; }
        public override string ToString() { return Animation.Name; }
    }

    public class AnimationState
    {
        readonly Dictionary<int, TrackEntry> dicTracks = new Dictionary<int, TrackEntry>();

        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            var entry = new TrackEntry { TrackIndex = trackIndex, Animation = new Animation(animationName), Loop = loop };
            dicTracks[trackIndex] = entry;
            return entry;
        }

        /// <summary>The entry last set on the track, or null when the track is empty.</summary>
        public TrackEntry GetCurrent(int trackIndex) { return dicTracks.TryGetValue(trackIndex, out TrackEntry e) ? e : null; }

        internal void ClearTracks() { dicTracks.Clear(); }
    }
}
