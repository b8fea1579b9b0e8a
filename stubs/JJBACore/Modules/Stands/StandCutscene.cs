// Replacement of JJBACore's stand cutscenes: camera tracks read from a text asset, the cut-in, and
// the cutscene state that plays its segments at 30 frames a second.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using EntityStates;
using RoR2;
using UnityEngine;

namespace JJBAMod.Modules.Stands
{
    public static class StandCinematic
    {
        /// <summary>Camera keys by segment: seconds into the segment and the camera's offset from the user.</summary>
        public class Track
        {
            public readonly Dictionary<string, List<(float time, Vector3 offset)>> segments = new Dictionary<string, List<(float, Vector3)>>();

            public bool Has(string segment) => segment != null && segments.ContainsKey(segment);

            /// <summary>The offset at the time, between the keys around it.</summary>
            public Vector3 Evaluate(string segment, float time)
            {
                List<(float time, Vector3 offset)> keys = segments[segment];
                int next = keys.FindIndex(k => k.time > time);
                if (next <= 0) return next == 0 ? keys[0].offset : keys[keys.Count - 1].offset;
                var (t0, a) = keys[next - 1];
                var (t1, b) = keys[next];
                return Vector3.Lerp(a, b, (time - t0) / (t1 - t0));
            }
        }

        /// <summary>Reads lines of "segment seconds x,y,z"; null without a text asset.</summary>
        public static Track LoadTrack(TextAsset textAsset)
        {
            if (!textAsset) return null;
            Track track = new Track();
            foreach (string line in textAsset.text.Split('\n'))
            {
                string[] words = line.Split(new[] { ' ' }, System.StringSplitOptions.RemoveEmptyEntries);
                if (words.Length != 3 || words[0].StartsWith("#")) continue;
                float[] xyz = words[2].Split(',').Select(v => float.Parse(v, CultureInfo.InvariantCulture)).ToArray();
                if (!track.segments.TryGetValue(words[0], out var keys)) track.segments[words[0]] = keys = new List<(float, Vector3)>();
                keys.Add((float.Parse(words[1], CultureInfo.InvariantCulture), new Vector3(xyz[0], xyz[1], xyz[2])));
            }
            return track;
        }
    }

    public static class StandCutIn
    {
        /// <summary>Shows the user's cut-in picture over the given segment.</summary>
        public static void Show(CharacterBody body, Texture texture, int segment)
        {
            CinematicScreen.cutIn = texture;
            CinematicScreen.cutInSegment = segment;
        }
    }

    public abstract class StandCutscene : BaseState
    {
        public const float framesPerSecond = 30f;

        public class Segment
        {
            public string userState;
            public string standState;
            public string cameraSegment;
            public float frames;
            public string sound;
        }

        protected StandUser standUser;
        private int segmentIndex = -1;
        private float segmentStart;

        protected abstract Segment[] Segments { get; }
        protected abstract StandCinematic.Track Track { get; }
        protected abstract string TitleToken { get; }
        protected abstract Color TitleColor { get; }
        protected abstract Color TintColor { get; }

        /// <summary>The segments' frames together, in seconds.</summary>
        protected float Duration => Segments.Sum(s => s.frames) / framesPerSecond;

        protected abstract void OnCutsceneStart();
        protected abstract void OnCutsceneUpdate(float time);
        protected abstract void OnCutsceneEnd();

        public override void OnEnter()
        {
            base.OnEnter();
            standUser = GetComponent<StandUser>();
            CinematicScreen.title = RoR2.Language.GetString(TitleToken);
            CinematicScreen.titleColor = TitleColor;
            CinematicScreen.tint = TintColor;
            OnCutsceneStart();
            NextSegments(0f);
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            NextSegments(fixedAge);
            Segment segment = segmentIndex < Segments.Length ? Segments[segmentIndex] : null;
            if (segment != null && Track != null && Track.Has(segment.cameraSegment))
            {
                CinematicScreen.cameraPosition = transform.TransformPoint(Track.Evaluate(segment.cameraSegment, fixedAge - segmentStart));
            }
            OnCutsceneUpdate(fixedAge);
            if (isAuthority && fixedAge >= Duration) outer.SetNextStateToMain();
        }

        /// <summary>Starts each segment whose start time has come: the user's and stand's states and the sound.</summary>
        private void NextSegments(float time)
        {
            while (segmentIndex + 1 < Segments.Length && time >= (segmentIndex < 0 ? 0f : segmentStart + Segments[segmentIndex].frames / framesPerSecond))
            {
                segmentStart = segmentIndex < 0 ? 0f : segmentStart + Segments[segmentIndex].frames / framesPerSecond;
                Segment segment = Segments[++segmentIndex];
                CinematicScreen.segment = segmentIndex;
                if (segment.userState != null) PlayAnimation("FullBody, Override", segment.userState);
                if (segment.standState != null && standUser) standUser.PlayStandAnimation(segment.standState, 0.05f);
                if (segment.sound != null) Util.PlaySound(segment.sound, gameObject);
            }
        }

        public override void OnExit()
        {
            OnCutsceneEnd();
            CinematicScreen.title = null;
            CinematicScreen.tint = default;
            CinematicScreen.cameraPosition = null;
            CinematicScreen.cutIn = null;
            CinematicScreen.segment = -1;
            base.OnExit();
        }

        public override InterruptPriority GetMinimumInterruptPriority() => InterruptPriority.Death;
    }
}
