namespace JalveVio.Core.CoreAnimation
{
    using UnityEngine;

    /// <summary>
    /// Hears the events of an Animation's clips, through the AnimationEventRelay beside it.
    /// </summary>
    public interface IAnimationEventResponder_Event
    {
        void OnAnimationEvent(Animation animation, string clip, string animationEvent);
    }
}
