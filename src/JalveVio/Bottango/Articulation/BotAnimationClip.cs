namespace JalveVio.Bottango.Articulation
{
    using System.Collections.Generic;

    /// <summary>
    /// An animation: its tracks, frame rate, length and the record area that live input records
    /// into (the whole clip unless set).
    /// </summary>
    public class BotAnimationClip
    {
        public string name;
        public int FPS { get; private set; }
        public int durationInFrames { get; private set; }
        public int recordAreaStart { get; set; }
        public int recordAreaEnd { get; set; }
        public List<BotAnimationTrack> animationTracks { get; private set; } = new List<BotAnimationTrack>();

        public BotAnimationClip(string name, int FPS, int durationInFrames)
        {
            this.name = name;
            this.FPS = FPS;
            this.durationInFrames = durationInFrames;
            recordAreaEnd = durationInFrames;
        }

        public void AddTrack(BotAnimationTrack track)
        {
            animationTracks.Add(track);
        }

        public void RemoveTrack(BotAnimationTrack track)
        {
            animationTracks.Remove(track);
        }

        public BotAnimationTrack GetAnimationTrackForAnimatable(IAnimatable animatable)
        {
            return animationTracks.Find(track => track.animatable == animatable);
        }

        /// <summary>
        /// One curve per keyframe segment of each movement track, for its driver and for every
        /// driver that moves with it (a linked motor and sibling joints).
        /// </summary>
        public List<IMovementCurve> GetAllCurves()
        {
            List<IMovementCurve> curves = new List<IMovementCurve>();
            foreach (BotAnimationTrack track in animationTracks)
            {
                if (track is MovementAnimationTrack movementTrack)
                {
                    IAnimatableDriver driver = track.GetAnimatableDriver();
                    for (int i = 0; i < track.keyframes.Count - 1; i++)
                    {
                        CurvedDriverMovementCurve segment = new CurvedDriverMovementCurve(driver, movementTrack.GetSegmentCurve(i), driver.GetHardwareEffectors(false));
                        curves.AddRange(driver.GetAllMovementCurvesForReferenceMovementCurve(segment));
                    }
                }
            }
            return curves;
        }

        public List<IAnimatableDriverTarget> GetTargetsForPlaytime(float playtimeInSeconds)
        {
            List<IAnimatableDriverTarget> targets = new List<IAnimatableDriverTarget>();
            foreach (BotAnimationTrack track in animationTracks)
            {
                IAnimatableDriverTarget target = track.GetTargetForPlaytime(playtimeInSeconds);
                if (target != null)
                {
                    targets.Add(target);
                }
            }
            return targets;
        }

        /// <summary>
        /// The tracks asking their animatable to move faster than its driver's maximum speed.
        /// </summary>
        public List<BotAnimationTrack> GetInvalidAnimationTracks()
        {
            return animationTracks.FindAll(track => track is MovementAnimationTrack movementTrack && movementTrack.MovesFasterThanMaximumSpeed());
        }
    }
}
