namespace JalveVio.Bottango.Articulation
{
    using UnityEngine;

    /// <summary>
    /// Movement keyframes joined by Bezier segments. Before the first keyframe and after the last
    /// the movement holds.
    /// </summary>
    public class MovementAnimationTrack : BotAnimationTrack
    {
        /// <summary>
        /// Each segment is checked for speed as this many straight moves along its curve, as the
        /// graph draws it.
        /// </summary>
        private const int SPEED_CHECK_STEPS = 20;

        /// <summary>
        /// Set when the track moves one dimension of a dimensional track.
        /// </summary>
        public DimensionalAnimationTrack parentDimensionalTrack { get; internal set; }

        public MovementAnimationTrack(IAnimatable animatable, BotAnimationClip parentClip) : base(animatable, parentClip)
        {
        }

        public override bool IsGraphable()
        {
            return true;
        }

        public override IAnimatableDriverTarget GetTargetForPlaytime(float playtimeInSeconds)
        {
            if (keyframes.Count == 0)
            {
                return null;
            }
            // The first keyframe at or after the time ends the segment the time falls in.
            int next = keyframes.FindIndex(keyframe => playtimeInSeconds <= GetKeyframeTime(keyframe));
            float movement = next > 0
                ? GetSegmentCurve(next - 1).Evaluate(playtimeInSeconds)
                : (keyframes[next == 0 ? 0 : keyframes.Count - 1] as MovementKeyframe).Movement;
            return new MovementDriverTarget(GetAnimatableDriver(), movement);
        }

        /// <summary>
        /// The curve from keyframe index to the next. A handle reaching past the other keyframe's
        /// time is shortened along its direction, so each time has one movement.
        /// </summary>
        public BezierCurve GetSegmentCurve(int index)
        {
            MovementKeyframe from = keyframes[index] as MovementKeyframe;
            MovementKeyframe to = keyframes[index + 1] as MovementKeyframe;
            float fromTime = GetKeyframeTime(from);
            float toTime = GetKeyframeTime(to);
            Tangent outTangent = FitHandle(from.OutTangent, toTime - fromTime);
            Tangent inTangent = FitHandle(to.InTangent, toTime - fromTime);
            return new BezierCurve(
                new Vector2(fromTime, from.Movement),
                new Vector2(fromTime + outTangent.X, from.Movement + outTangent.Y),
                new Vector2(toTime + inTangent.X, to.Movement + inTangent.Y),
                new Vector2(toTime, to.Movement));
        }

        private static Tangent FitHandle(Tangent handle, float segmentDuration)
        {
            float length = Mathf.Abs(handle.X);
            if (length <= segmentDuration)
            {
                return handle;
            }
            return new Tangent(handle.X * segmentDuration / length, handle.Y * segmentDuration / length);
        }

        /// <summary>
        /// True when some part of a curve moves faster than the driver's maximum speed allows. A
        /// track moving one dimension of a dimensional track has no speed limit, as in the graph.
        /// </summary>
        public bool MovesFasterThanMaximumSpeed()
        {
            if (parentDimensionalTrack != null)
            {
                return false;
            }
            IAnimatableDriver driver = GetAnimatableDriver();
            for (int i = 0; i < keyframes.Count - 1; i++)
            {
                BezierCurve curve = GetSegmentCurve(i);
                Vector2 from = curve.GetPoint(0f);
                for (int step = 1; step <= SPEED_CHECK_STEPS; step++)
                {
                    Vector2 to = curve.GetPoint((float)step / SPEED_CHECK_STEPS);
                    float? fastestTime = driver.GetMaximumSpeedOfMoveInSeconds(
                        new MovementDriverTarget(driver, from.y), new MovementDriverTarget(driver, to.y));
                    if (fastestTime.HasValue && to.x - from.x < fastestTime.Value * 0.999f)
                    {
                        return true;
                    }
                    from = to;
                }
            }
            return false;
        }

        /// <summary>
        /// Keeps frame order and points every linear handle a third of the way to its neighbour.
        /// </summary>
        protected override void SortKeyframes()
        {
            base.SortKeyframes();
            for (int i = 0; i < keyframes.Count; i++)
            {
                MovementKeyframe keyframe = keyframes[i] as MovementKeyframe;
                MovementKeyframe.KeyframeHandleType handleType = keyframe.HandleType;
                if (handleType == MovementKeyframe.KeyframeHandleType.LinearBoth || handleType == MovementKeyframe.KeyframeHandleType.LinearIn)
                {
                    keyframe.InTangent = i > 0 ? GetThirdTowards(keyframe, keyframes[i - 1] as MovementKeyframe) : new Tangent(0f, 0f);
                }
                if (handleType == MovementKeyframe.KeyframeHandleType.LinearBoth || handleType == MovementKeyframe.KeyframeHandleType.LinearOut)
                {
                    keyframe.OutTangent = i < keyframes.Count - 1 ? GetThirdTowards(keyframe, keyframes[i + 1] as MovementKeyframe) : new Tangent(0f, 0f);
                }
            }
        }

        private Tangent GetThirdTowards(MovementKeyframe keyframe, MovementKeyframe neighbour)
        {
            return new Tangent((GetKeyframeTime(neighbour) - GetKeyframeTime(keyframe)) / 3f, (neighbour.Movement - keyframe.Movement) / 3f);
        }
    }
}
