/*
 * Carries an Action<string> to be invoked with the chosen port's name; the event itself never
 * invokes it.
 */
namespace JalveVio.Bottango.UI
{
    using System;
    using Core.Events;

    public class UIEvent_PortIndicationBegun : BaseEvent
    {
        public Action<string> onPortChosen { get; private set; }

        public UIEvent_PortIndicationBegun(Action<string> onPortChosen)
        {
            this.onPortChosen = onPortChosen;
        }
    }
}
