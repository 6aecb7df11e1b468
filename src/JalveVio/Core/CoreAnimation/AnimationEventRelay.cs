namespace JalveVio.Core.CoreAnimation
{
    using UnityEngine;

    /// <summary>
    /// Sits beside an Animation whose clip events name RelayAnimationEvent, and hands each event
    /// to every IAnimationEventResponder_Event on this object and its parents.
    /// </summary>
    public class AnimationEventRelay : MonoBehaviour
    {
        public void RelayAnimationEvent(string animationEvent)
        {
            Animation animation = GetComponent<Animation>();
            foreach (IAnimationEventResponder_Event responder in GetComponentsInParent<IAnimationEventResponder_Event>())
            {
                responder.OnAnimationEvent(animation, animation.clip.name, animationEvent);
            }
        }
    }
}
