// Stand-in for the Spine runtime (namespace Spine: Skeleton, Bone, AnimationState, TrackEntry, Animation): tracks remember what plays, bones sit at the component's origin.
using System.Collections.Generic;
using UnityEngine;

namespace Spine
{
    public class Animation
    {
        public Animation(string name, float duration) { Name = name; Duration = duration; }
        public string Name { get; }
        public float Duration { get; set; }
        public override string ToString() => Name;
    }

    public class Bone
    {
        public Bone(string name) { Name = name; }
        public string Name { get; }
        public float WorldX { get; set; }
        public float WorldY { get; set; }
        public float WorldRotationX { get; set; }
        // An instance method here (Spine has an extension in Spine.Unity), so callers without `using Spine.Unity` compile too.
        public Vector3 GetWorldPosition(Transform spineGameObjectTransform) => spineGameObjectTransform.TransformPoint(new Vector3(WorldX, WorldY, 0f));
        public override string ToString() => Name;
    }

    public class Skeleton
    {
        internal object owner;
        readonly Dictionary<string, Bone> bones = new Dictionary<string, Bone>();
        public float ScaleX { get; set; } = 1f;
        public float ScaleY { get; set; } = 1f;
        public string SkinName { get; private set; } = "default";
        // Placeholder data has no bone list: every name gives a bone at the skeleton's origin.
        public Bone FindBone(string boneName)
        {
            if (boneName == null) return null;
            // Spine returns null for a bone missing from the skeleton data; this stub creates the
            // bone on first lookup and caches it, so the same instance comes back each time.
            if (!bones.TryGetValue(boneName, out var b)) bones[boneName] = b = new Bone(boneName);
            return b;
        }
        public void SetSkin(string skinName) { SkinName = skinName; }
        /// <summary>
        /// Both do nothing here; in Spine they restore bones and slots to the setup pose.
        /// </summary>
        public void SetToSetupPose() { }
        public void SetSlotsToSetupPose() { }
    }

    public delegate void TrackEntryDelegate(TrackEntry trackEntry);

    public class TrackEntry
    {
        internal TrackEntry next;
        internal bool completedOnce;
        public Animation Animation { get; internal set; }
        public int TrackIndex { get; internal set; }
        public bool Loop { get; set; }
        public float TimeScale { get; set; } = 1f;
        public float TrackTime { get; set; }
        public float Delay { get; set; }
        public float MixDuration { get; set; }
        public event TrackEntryDelegate Complete;
        internal void OnComplete() => Complete?.Invoke(this);
        public override string ToString() => Animation?.Name ?? "<none>";
    }

    public class AnimationState
    {
        public const float DefaultDuration = 1f;
        readonly List<TrackEntry> tracks = new List<TrackEntry>();
        public float TimeScale { get; set; } = 1f;
        public event TrackEntryDelegate Start, End, Complete;

        public TrackEntry GetCurrent(int trackIndex) => trackIndex >= 0 && trackIndex < tracks.Count ? tracks[trackIndex] : null;

        /// <summary>
        /// Any name is accepted and gets a one-second animation; Spine looks the name up in the
        /// skeleton data and throws if it is absent.
        /// </summary>
        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop) =>
            SetAnimation(trackIndex, new Animation(animationName, DefaultDuration), loop);

        public TrackEntry SetAnimation(int trackIndex, Animation animation, bool loop)
        {
            var e = new TrackEntry { Animation = animation, Loop = loop, TrackIndex = trackIndex };
            Replace(trackIndex, e);
            return e;
        }

        /// <summary>
        /// Like SetAnimation by name, this accepts any name with a one-second duration instead of
        /// failing on an unknown one as Spine does.
        /// </summary>
        public TrackEntry AddAnimation(int trackIndex, string animationName, bool loop, float delay)
        {
            var e = new TrackEntry { Animation = new Animation(animationName, DefaultDuration), Loop = loop, TrackIndex = trackIndex, Delay = delay };
            var cur = GetCurrent(trackIndex);
            if (cur == null) { Replace(trackIndex, e); return e; }
            while (cur.next != null) cur = cur.next;
            cur.next = e;
            return e;
        }

        public TrackEntry SetEmptyAnimation(int trackIndex, float mixDuration)
        {
            var e = SetAnimation(trackIndex, new Animation("<empty>", 0f), false);
            e.MixDuration = mixDuration;
            return e;
        }

        public void ClearTrack(int trackIndex) { var old = GetCurrent(trackIndex); if (old != null) { tracks[trackIndex] = null; End?.Invoke(old); } }
        public void ClearTracks() { for (int i = 0; i < tracks.Count; i++) ClearTrack(i); }

        void Replace(int trackIndex, TrackEntry e)
        {
            while (tracks.Count <= trackIndex) tracks.Add(null);
            var old = tracks[trackIndex];
            tracks[trackIndex] = e;
            if (old != null) End?.Invoke(old);
            Start?.Invoke(e);
        }

        // Advances track times; a non-looping entry completes once after its duration, a looping one every cycle; queued entries follow.
        public void Update(float delta)
        {
            for (int i = 0; i < tracks.Count; i++)
            {
                var e = tracks[i];
                if (e == null) continue;
                float prev = e.TrackTime, dur = e.Animation?.Duration ?? 0f;
                e.TrackTime += delta * e.TimeScale * TimeScale;
                bool done = dur <= 0f ? !e.completedOnce : (int)(e.TrackTime / dur) > (int)(prev / dur);
                if (done && (e.Loop || !e.completedOnce))
                {
                    e.completedOnce = true;
                    e.OnComplete();
                    Complete?.Invoke(e);
                }
                var n = e.next;
                if (n != null && tracks[i] == e && (n.Delay > 0f ? e.TrackTime >= n.Delay : e.completedOnce)) Replace(i, n);
            }
        }
    }
}
