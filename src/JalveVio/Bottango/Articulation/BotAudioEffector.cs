namespace JalveVio.Bottango.Articulation
{
    using System.Collections.Generic;
    using UnityEngine;

    /// <summary>
    /// Holds the audio clip that the keyframes of its audio track start; it has an error when its
    /// clip could not be loaded. Audio is neither moved nor switched, so as its own driver it has no
    /// targets, speeds, curves, hardware or related animatables, and it takes no live input.
    /// </summary>
    public class BotAudioEffector : LeafAnimatableDriver, IAnimatable
    {
        public AudioClip audioClip { get; private set; }
        public bool hasError => audioClip == null;

        public BotAudioEffector(AudioClip audioClip)
        {
            this.audioClip = audioClip;
        }

        public IAnimatableDriver GetAnimatableDriver()
        {
            return this;
        }

        public BotAnimationTrack CreateNewTrack(BotAnimationClip parentClip)
        {
            return new AudioAnimationTrack(this, parentClip);
        }

        public ILiveControlMap CreateNewControlMap()
        {
            return null;
        }

        public override IAnimatable GetAnimatable()
        {
            return this;
        }

        public override void ExpressTarget(IAnimatableDriverTarget driverTarget)
        {
            // No target is ever made for audio (AudioAnimationTrack asks none), so none arrives.
        }

        public override IAnimatableDriverTarget GetCurrentTarget()
        {
            return null;
        }

        public override IAnimatableDriverTarget GetMinimumTarget()
        {
            return null;
        }

        public override IAnimatableDriverTarget GetMaximumTarget()
        {
            return null;
        }

        public override List<IMovementCurve> GetAllMovementCurvesForReferenceMovementCurve(IMovementCurve movementCurve, bool includeSiblingsAndSubanimatables = true)
        {
            return new List<IMovementCurve>();
        }
    }
}
