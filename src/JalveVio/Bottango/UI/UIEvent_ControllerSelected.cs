/*
 * Carries the serial controller given at construction; the property cannot be changed after the
 * event is made.
 */
namespace JalveVio.Bottango.UI
{
    using BotTangoSerial;
    using Core.Events;

    public class UIEvent_ControllerSelected : BaseEvent
    {
        public SerialController controller { get; private set; }

        public UIEvent_ControllerSelected(SerialController controller)
        {
            this.controller = controller;
        }
    }
}
