// Stand-in for Spine (skeleton animation runtime): plain AnimationState with tracks whose animations last a 1 s placeholder
// length, raising Complete when a non-looping one ends; Skeleton keeps the skin name.
using System.Collections.Generic;

namespace Spine
{
    public class AnimationState
    {
        public const float PlaceholderLength = 1f;

        internal readonly object m_owner;
        private readonly List<TrackEntry> m_tracks = new List<TrackEntry>();

        public delegate void CompleteDelegate(AnimationState state, int trackIndex, int loopCount);

        /// <summary>Raised when a non-looping animation has played its length.</summary>
        public event CompleteDelegate Complete;

        internal AnimationState(object owner) { m_owner = owner; }

        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            while (m_tracks.Count <= trackIndex) m_tracks.Add(null);
            TrackEntry entry = new TrackEntry(animationName, loop);
            m_tracks[trackIndex] = entry;
            return entry;
        }

        public void ClearTrack(int trackIndex)
        {
            if (trackIndex < m_tracks.Count) m_tracks[trackIndex] = null;
        }

        public void ClearTracks() { m_tracks.Clear(); }

        public void Update(float delta)
        {
            TrackEntry[] tracks = m_tracks.ToArray();
            for (int i = 0; i < tracks.Length; i++)
            {
                TrackEntry entry = tracks[i];
                if (entry == null) continue;
                entry.Time += delta;
                // Looping tracks never raise Complete here, unlike Spine, which raises it at the
                // end of each loop.
                if (entry.Loop || entry.m_completed || entry.Time < entry.EndTime) continue;
                entry.m_completed = true;
                if (Complete != null) Complete(this, i, 1);
            }
        }

        internal string CurrentName(int trackIndex)
        {
            return trackIndex < m_tracks.Count && m_tracks[trackIndex] != null ? m_tracks[trackIndex].m_name : null;
        }
    }

    public class TrackEntry
    {
        internal readonly string m_name;
        internal bool m_completed;

        internal TrackEntry(string name, bool loop)
        {
            m_name = name;
            Loop = loop;
            // Every animation ends after the fixed placeholder length, unlike Spine, where the end
            // comes from the animation's own duration.
            EndTime = AnimationState.PlaceholderLength;
        }

        public bool Loop { get; set; }
        public float Time { get; set; }
        public float EndTime { get; private set; }
        public override string ToString() { return m_name; }
    }

    public class Skeleton
    {
        internal readonly object m_owner;

        internal Skeleton(object owner) { m_owner = owner; }

        /// <summary>The name of the skin set last (null: the default skin).</summary>
        public string SkinName { get; private set; }

        public void SetSkin(string skinName) { SkinName = skinName; }
    }
}
