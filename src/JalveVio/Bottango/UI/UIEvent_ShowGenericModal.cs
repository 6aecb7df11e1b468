/*
 * Wraps one GenericModalData, which holds the modal's title, body, button text and action, and
 * whether it can close.
 */
namespace JalveVio.Bottango.UI
{
    using Core.Events;
    using Core.UI;

    public class UIEvent_ShowGenericModal : BaseEvent
    {
        public GenericModalData modalData { get; private set; }

        public UIEvent_ShowGenericModal(GenericModalData modalData)
        {
            this.modalData = modalData;
        }
    }
}
