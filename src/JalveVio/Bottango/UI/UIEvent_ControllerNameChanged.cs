/*
 * Pairs a serial controller with a name given when the event is made. The name is stored apart
 * from the controller object.
 */
namespace JalveVio.Bottango.UI
{
    using BotTangoSerial;
    using Core.Events;

    public class UIEvent_ControllerNameChanged : BaseEvent
    {
        public SerialController controller { get; private set; }
        public string Name { get; private set; }

        public UIEvent_ControllerNameChanged(SerialController controller, string name)
        {
            this.controller = controller;
            this.Name = name;
        }
    }
}
