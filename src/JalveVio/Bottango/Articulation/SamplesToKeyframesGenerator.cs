namespace JalveVio.Bottango.Articulation
{
    using System.Collections.Generic;
    using UnityEngine;

    /// <summary>
    /// Turns the samples recorded for one animatable into keyframes for its track. Keyframes sit on
    /// frames, so the samples of one frame count as one, the last.
    /// </summary>
    public class SamplesToKeyframesGenerator
    {
        private readonly BotAnimationTrack track;
        private readonly float curveFitError;

        private readonly List<int> frames = new List<int>();
        private readonly List<IAnimatableDriverTarget> targets = new List<IAnimatableDriverTarget>();
        /// <summary>
        /// The movement of each frame's sample being fitted: of the target, or of one dimension.
        /// </summary>
        private List<float> movements;

        public SamplesToKeyframesGenerator(List<CurveGenerationSample> samples, BotAnimationTrack track, float curveFitError)
        {
            this.track = track;
            this.curveFitError = curveFitError;
            foreach (CurveGenerationSample sample in samples)
            {
                int frame = Mathf.RoundToInt(sample.playtimeInSeconds * track.parentClip.FPS);
                if (frames.Count > 0 && frames[frames.Count - 1] == frame)
                {
                    targets[targets.Count - 1] = sample.target;
                    continue;
                }
                frames.Add(frame);
                targets.Add(sample.target);
            }
        }

        /// <summary>
        /// Movement samples give movement keyframes whose curves pass within curveFitError of every
        /// sample (a dimensional track's on each dimension's track), on/off samples a keyframe where the state starts and at each change, trigger
        /// samples a keyframe at each. Without samples nothing is keyed.
        /// </summary>
        public Dictionary<BotAnimationTrack, List<BotKeyframe>> GenerateKeyframes()
        {
            Dictionary<BotAnimationTrack, List<BotKeyframe>> keyframesByTrack = new Dictionary<BotAnimationTrack, List<BotKeyframe>>();
            if (frames.Count == 0)
            {
                return keyframesByTrack;
            }
            if (targets[0] is DimensionalDriverTarget)
            {
                List<MovementAnimationTrack> dimensionTracks = (track as DimensionalAnimationTrack).dimensionTracks;
                for (int dimension = 0; dimension < dimensionTracks.Count; dimension++)
                {
                    movements = targets.ConvertAll(target => (target as DimensionalDriverTarget).dimensionMovements[dimension]);
                    keyframesByTrack.Add(dimensionTracks[dimension], GenerateMovementKeyframes());
                }
            }
            else if (targets[0] is MovementDriverTarget)
            {
                movements = targets.ConvertAll(target => (target as MovementDriverTarget).targetMovement);
                keyframesByTrack.Add(track, GenerateMovementKeyframes());
            }
            else
            {
                keyframesByTrack.Add(track, GenerateOnOffOrTriggerKeyframes());
            }
            return keyframesByTrack;
        }

        private List<BotKeyframe> GenerateOnOffOrTriggerKeyframes()
        {
            List<BotKeyframe> keyframes = new List<BotKeyframe>();
            for (int i = 0; i < frames.Count; i++)
            {
                if (targets[i] is OnOffDriverTarget onOffTarget)
                {
                    if (i == 0 || (targets[i - 1] as OnOffDriverTarget).on != onOffTarget.on)
                    {
                        keyframes.Add(new OnOffKeyframe(frames[i], onOffTarget.on));
                    }
                }
                else
                {
                    keyframes.Add(new TriggerKeyframe(frames[i]));
                }
            }
            return keyframes;
        }

        /// <summary>
        /// Keys the first and last sample, then splits each curve at its worst sample until every
        /// sample lies within curveFitError. Each curve's handles sit at a third of its length, so
        /// time runs evenly along it; their slopes are fitted to the samples by least squares.
        /// The first keyframe joins what comes before, and the last what comes after, in a line.
        /// </summary>
        private List<BotKeyframe> GenerateMovementKeyframes()
        {
            List<int> keyIndexes = new List<int>() { 0 };
            List<Vector2> curveSlopes = new List<Vector2>();
            Fit(0, frames.Count - 1, keyIndexes, curveSlopes);
            List<BotKeyframe> keyframes = new List<BotKeyframe>();
            for (int k = 0; k < keyIndexes.Count; k++)
            {
                MovementKeyframe keyframe = new MovementKeyframe(frames[keyIndexes[k]], movements[keyIndexes[k]]);
                bool first = k == 0;
                bool last = k == keyIndexes.Count - 1;
                keyframe.HandleType = first && last ? MovementKeyframe.KeyframeHandleType.LinearBoth
                    : first ? MovementKeyframe.KeyframeHandleType.LinearIn
                    : last ? MovementKeyframe.KeyframeHandleType.LinearOut
                    : MovementKeyframe.KeyframeHandleType.Free;
                if (!first)
                {
                    float duration = GetTime(keyIndexes[k]) - GetTime(keyIndexes[k - 1]);
                    keyframe.InTangent = new Tangent(-duration / 3f, -curveSlopes[k - 1].y * duration / 3f);
                }
                if (!last)
                {
                    float duration = GetTime(keyIndexes[k + 1]) - GetTime(keyIndexes[k]);
                    keyframe.OutTangent = new Tangent(duration / 3f, curveSlopes[k].x * duration / 3f);
                }
                keyframes.Add(keyframe);
            }
            return keyframes;
        }

        private void Fit(int from, int to, List<int> keyIndexes, List<Vector2> curveSlopes)
        {
            if (to == from)
            {
                return;
            }
            Vector2 slopes = FitSlopes(from, to);
            int worst = -1;
            float worstError = curveFitError;
            for (int i = from + 1; i < to; i++)
            {
                float error = Mathf.Abs(Evaluate(from, to, slopes, i) - movements[i]);
                if (error > worstError)
                {
                    worst = i;
                    worstError = error;
                }
            }
            if (worst < 0)
            {
                keyIndexes.Add(to);
                curveSlopes.Add(slopes);
                return;
            }
            Fit(from, worst, keyIndexes, curveSlopes);
            Fit(worst, to, keyIndexes, curveSlopes);
        }

        /// <summary>
        /// The start and end slopes (movement per second) that best fit the samples between; a
        /// straight line when too few samples lie between to tell.
        /// </summary>
        private Vector2 FitSlopes(int from, int to)
        {
            float duration = GetTime(to) - GetTime(from);
            double aa = 0, ab = 0, bb = 0, ar = 0, br = 0;
            for (int i = from + 1; i < to; i++)
            {
                float u = (GetTime(i) - GetTime(from)) / duration;
                double a = (u * u * u - 2f * u * u + u) * duration;
                double b = (u * u * u - u * u) * duration;
                double r = movements[i] - Evaluate(from, to, Vector2.zero, i);
                aa += a * a;
                ab += a * b;
                bb += b * b;
                ar += a * r;
                br += b * r;
            }
            double determinant = aa * bb - ab * ab;
            if (determinant <= aa * bb * 1e-6)
            {
                float slope = (movements[to] - movements[from]) / duration;
                return new Vector2(slope, slope);
            }
            return new Vector2((float)((ar * bb - ab * br) / determinant), (float)((aa * br - ab * ar) / determinant));
        }

        /// <summary>
        /// The curve from sample from to sample to, with the given slopes, at sample i's time.
        /// </summary>
        private float Evaluate(int from, int to, Vector2 slopes, int i)
        {
            float duration = GetTime(to) - GetTime(from);
            float u = (GetTime(i) - GetTime(from)) / duration;
            float u2 = u * u;
            float u3 = u2 * u;
            return (2f * u3 - 3f * u2 + 1f) * movements[from] + (u3 - 2f * u2 + u) * duration * slopes.x
                + (3f * u2 - 2f * u3) * movements[to] + (u3 - u2) * duration * slopes.y;
        }

        private float GetTime(int i)
        {
            return (float)frames[i] / track.parentClip.FPS;
        }
    }
}
