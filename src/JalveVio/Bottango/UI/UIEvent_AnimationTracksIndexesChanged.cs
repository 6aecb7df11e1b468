/*
 * Has no data; responders act on its type alone when it arrives.
 */
namespace JalveVio.Bottango.UI
{
    using Core.Events;

    public class UIEvent_AnimationTracksIndexesChanged : BaseEvent
    {
    }
}
