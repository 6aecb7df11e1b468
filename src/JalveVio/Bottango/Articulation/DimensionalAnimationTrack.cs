/*
 * Computes a pose-blend style target by sampling one movement track per dimension at the same
 * playtime. Any dimension those tracks do not key keeps its current value from the driver.
 */
namespace JalveVio.Bottango.Articulation
{
    using System.Collections.Generic;

    /// <summary>
    /// The track of a dimensional animatable such as a pose blend: one movement track per
    /// dimension carries the keyframes. A dimension without keyframes stays where it is.
    /// </summary>
    public class DimensionalAnimationTrack : BotAnimationTrack
    {
        public List<MovementAnimationTrack> dimensionTracks { get; private set; } = new List<MovementAnimationTrack>();

        public DimensionalAnimationTrack(IAnimatable animatable, BotAnimationClip parentClip) : base(animatable, parentClip)
        {
            // Makes one child track per dimension. Each child has parentDimensionalTrack set to
            // this track, so its MovesFasterThanMaximumSpeed returns false and no speed limit is
            // checked.
            for (int i = 0; i < (animatable as IDimensionalAnimatable).GetNumberOfTotalDimensions(); i++)
            {
                dimensionTracks.Add(new MovementAnimationTrack(animatable, parentClip) { parentDimensionalTrack = this });
            }
        }

        public override IAnimatableDriverTarget GetTargetForPlaytime(float playtimeInSeconds)
        {
            // Copies the driver's current movements, so unkeyed dimensions keep their value and
            // the driver's own list is left unchanged. The current target must be a
            // DimensionalDriverTarget with at least one entry per dimension track.
            List<float> movements = new List<float>((GetAnimatableDriver().GetCurrentTarget() as DimensionalDriverTarget).dimensionMovements);
            bool keyed = false;
            for (int i = 0; i < dimensionTracks.Count; i++)
            {
                if (dimensionTracks[i].GetTargetForPlaytime(playtimeInSeconds) is MovementDriverTarget dimensionTarget)
                {
                    movements[i] = dimensionTarget.targetMovement;
                    keyed = true;
                }
            }
            // Example: current [0.2, 0.5, 0.9] and only dimension 1 keyed at 0.7 gives [0.2, 0.7,
            // 0.9]. With no keyed dimension the result is null, as for an empty movement track.
            return keyed ? new DimensionalDriverTarget(GetAnimatableDriver(), movements) : null;
        }
    }
}
