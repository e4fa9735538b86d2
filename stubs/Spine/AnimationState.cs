// Stand-in for the Spine runtime (spine-csharp): an AnimationState that only remembers which
// animation each track was set to. Nothing is animated.
using System.Collections.Generic;

namespace Spine
{
    public class Animation
    {
        public string Name { get; private set; }

        public Animation(string name)
        {
            Name = name;
        }
    }

    public class TrackEntry
    {
        public Animation Animation { get; internal set; }
        public bool Loop { get; set; }
    }

    public class AnimationState
    {
        readonly Dictionary<int, TrackEntry> tracks = new Dictionary<int, TrackEntry>();

        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            TrackEntry entry = new TrackEntry { Animation = new Animation(animationName), Loop = loop };
            tracks[trackIndex] = entry;
            return entry;
        }

        public TrackEntry SetEmptyAnimation(int trackIndex, float mixDuration)
        {
            return SetAnimation(trackIndex, "<empty>", false);
        }

        // null when the track is empty
        public TrackEntry GetCurrent(int trackIndex)
        {
            TrackEntry entry;
            tracks.TryGetValue(trackIndex, out entry);
            return entry;
        }
    }
}
