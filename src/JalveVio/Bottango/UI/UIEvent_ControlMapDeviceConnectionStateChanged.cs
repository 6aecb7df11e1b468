/*
 * Carries the ILiveControlMap concerned and nothing else; the event holds no connection state of
 * its own.
 */
namespace JalveVio.Bottango.UI
{
    using Core.Events;

    public class UIEvent_ControlMapDeviceConnectionStateChanged : BaseEvent
    {
        public ILiveControlMap controlMap { get; private set; }

        public UIEvent_ControlMapDeviceConnectionStateChanged(ILiveControlMap controlMap)
        {
            this.controlMap = controlMap;
        }
    }
}
