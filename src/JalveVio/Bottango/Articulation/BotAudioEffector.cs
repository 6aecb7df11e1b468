namespace JalveVio.Bottango.Articulation
{
    using System.Collections.Generic;
    using UnityEngine;

    /// <summary>
    /// Holds the audio clip that the keyframes of its audio track start; it has an error when its
    /// clip could not be loaded. Audio is neither moved nor switched, so as its own driver it has no
    /// targets, speeds, curves, hardware or related animatables, and it takes no live input.
    /// </summary>
    public class BotAudioEffector : IAnimatable, IAnimatableDriver
    {
        public AudioClip audioClip { get; private set; }
        public bool hasError => audioClip == null;

        public BotAudioEffector(AudioClip audioClip)
        {
            this.audioClip = audioClip;
        }

        public IAnimatableDriver GetAnimatableDriver() => this;
        public BotAnimationTrack CreateNewTrack(BotAnimationClip parentClip) => new AudioAnimationTrack(this, parentClip);
        public ILiveControlMap CreateNewControlMap() => null;
        public IAnimatable GetAnimatable() => this;

        public void ExpressTarget(IAnimatableDriverTarget driverTarget)
        {
            // No target is ever made for audio (AudioAnimationTrack asks none), so none arrives.
        }

        public IAnimatableDriverTarget GetCurrentTarget() => null;
        public IAnimatableDriverTarget GetMinimumTarget() => null;
        public IAnimatableDriverTarget GetMaximumTarget() => null;
        public float? GetMaximumSpeedOfMoveInSeconds(IAnimatableDriverTarget startTarget, IAnimatableDriverTarget endTarget) => null;
        public float? GetJogSpeedOfMoveInSeconds(IAnimatableDriverTarget startTarget, IAnimatableDriverTarget endTarget) => null;
        public List<IMovementCurve> GetAllMovementCurvesForReferenceMovementCurve(IMovementCurve movementCurve, bool includeSiblingsAndSubanimatables = true) => new List<IMovementCurve>();
        public List<IHardwareEffector> GetHardwareEffectors(bool includeSubAnimatableHardwareEffectors) => new List<IHardwareEffector>();
        public List<IAnimatable> GetAllSubAnimatables(bool includeSiblings = false) => new List<IAnimatable>();
        public List<IAnimatable> GetAllSiblingAnimatables() => new List<IAnimatable>();
        public List<IAnimatableDriverTarget> GetAllSubAnimatableDriverTargetsForThisAnimatableDriverTarget(IAnimatableDriverTarget thisAnimatableDriverTarget, bool includeSiblings) => new List<IAnimatableDriverTarget>();
    }
}
