/*
 * Names a menu by its System.Type rather than by an instance; set once in the constructor.
 */
namespace JalveVio.Bottango.UI
{
    using System;
    using Core.Events;

    public class UIEvent_MenuBecameActive : BaseEvent
    {
        public Type menuToSetActive { get; private set; }

        public UIEvent_MenuBecameActive(Type menuToSetActive)
        {
            this.menuToSetActive = menuToSetActive;
        }
    }
}
