// Stands in for the Spine runtime and spine-unity: holds animation state on the frame loop, draws nothing.
using System.Collections.Generic;

namespace Spine
{
    public class TrackEntry
    {
        internal readonly string name;
        internal readonly bool loop;
        internal float time;
        internal TrackEntry(string name, bool loop) { this.name = name; this.loop = loop; }
        public override string ToString() => name;
    }

    // Spine 3.0-3.4 style state: Complete fires each time a track passes the end of its animation
    // (once for a non-looping one, every loop for a looping one).
    public class AnimationState
    {
        public delegate void CompleteDelegate(AnimationState state, int trackIndex, int loopCount);
        // Placeholder animations carry no skeleton data, so every clip lasts this long.
        const float Duration = 1f;

        public event CompleteDelegate Complete;
        public float TimeScale { get; set; } = 1f;
        private readonly List<TrackEntry> tracks = new List<TrackEntry>();

        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            while (tracks.Count <= trackIndex) tracks.Add(null);
            return tracks[trackIndex] = new TrackEntry(animationName, loop);
        }

        internal TrackEntry GetCurrent(int trackIndex) => trackIndex < tracks.Count ? tracks[trackIndex] : null;
        public void ClearTracks() => tracks.Clear();
        // As Spine's: the animations of the tracks, comma-separated, "<none>" when there is none.
        public override string ToString() { var names = string.Join(", ", tracks.FindAll(t => t != null)); return names.Length > 0 ? names : "<none>"; }
        internal void ClearTrack(int trackIndex) { if (trackIndex < tracks.Count) tracks[trackIndex] = null; }

        public void Update(float delta)
        {
            delta *= TimeScale;
            if (delta <= 0f) return;
            for (int i = 0; i < tracks.Count; i++)
            {
                var e = tracks[i];
                if (e == null) continue;
                float last = e.time;
                e.time += delta;
                bool done = e.loop ? (int)(e.time / Duration) > (int)(last / Duration) : last < Duration && e.time >= Duration;
                if (done) Complete?.Invoke(this, i, (int)(e.time / Duration));
            }
        }
    }

    // Without skeleton data there are no bones or slots to move, so the setup pose always holds.
    public class Skeleton
    {
        public void SetToSetupPose() { }
        public void SetSlotsToSetupPose() { }
    }
}

namespace Spine.Unity
{
    public class SkeletonRenderer : UnityEngine.MonoBehaviour
    {
        public Skeleton skeleton { get; } = new Skeleton();
    }

    public class SkeletonAnimation : SkeletonRenderer
    {
        [UnityEngine.SerializeField] protected string _animationName;
        public bool loop;
        public float timeScale = 1f;
        private AnimationState _state;

        public AnimationState state
        {
            get
            {
                if (_state == null)
                {
                    _state = new AnimationState();
                    if (!string.IsNullOrEmpty(_animationName)) _state.SetAnimation(0, _animationName, loop);
                }
                return _state;
            }
        }

        // Setting a name starts it on track 0 with the current loop flag; the same name again does nothing.
        public string AnimationName
        {
            get => _state == null ? _animationName : state.GetCurrent(0)?.ToString();
            set
            {
                var s = state;
                if (_animationName == value) return;
                _animationName = value;
                if (string.IsNullOrEmpty(value)) s.ClearTrack(0);
                else s.SetAnimation(0, value, loop);
            }
        }

        // Also called directly by the scripts; a disabled component is only skipped by the frame loop.
        public void Update() => state.Update(UnityEngine.Time.deltaTime * timeScale);
    }
}

public class SkeletonAnimation : Spine.Unity.SkeletonAnimation { }
