/*
 * Sent with no data when TimeStampView's zoom is set.
 */
namespace JalveVio.Bottango.UI
{
    using Core.Events;

    public class UIEvent_AnimationTimeFrameZoomChanged : BaseEvent
    {
    }
}
