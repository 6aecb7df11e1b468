/*
 * Refers to a serial controller whose status changed. The event carries no status value, only the
 * controller reference.
 */
namespace JalveVio.Bottango.UI
{
    using BotTangoSerial;
    using Core.Events;

    public class UIEvent_ControllerStatusChanged : BaseEvent
    {
        public SerialController serialController { get; private set; }

        public UIEvent_ControllerStatusChanged(SerialController serialController)
        {
            this.serialController = serialController;
        }
    }
}
