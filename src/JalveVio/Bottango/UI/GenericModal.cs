/*
 * Shows one modal built from the data carried by a show event, replacing whatever was shown
 * before. Awake hides the modal; a show event fills the title, body, optional single button and
 * optional close button, then shows the root. The button handler keeps the data, hides the modal
 * and only then runs the button's action.
 */
namespace JalveVio.Bottango.UI
{
    using Core.Events;
    using Core.UI;
    using TMPro;
    using UnityEngine;

    /// <summary>
    /// Shows the GenericModalData of UIEvent_ShowGenericModal until its button or close is clicked.
    /// </summary>
    public class GenericModal : MonoBehaviour, IEventResponder
    {
        [SerializeField] GameObject modalRoot;
        [SerializeField] TextMeshProUGUI titleText;
        [SerializeField] TextMeshProUGUI bodyText;
        [SerializeField] GameObject buttonOne;
        [SerializeField] TextMeshProUGUI buttonOneText;
        [SerializeField] GameObject closeButton;

        /// <summary>
        /// Null while hidden; set by each show event and cleared by HandleClose.
        /// </summary>
        GenericModalData shownData;

        private void Awake()
        {
            EventsManager.Instance.RegisterResponder(this, true);
            modalRoot.SetActive(false);
        }

        private void OnDestroy()
        {
            if (EventsManager.Instance != null)
            {
                EventsManager.Instance.RegisterResponder(this, false);
            }
        }

        public void HandleEvent(BaseEvent baseEvent)
        {
            if (baseEvent is UIEvent_ShowGenericModal showEvent)
            {
                shownData = showEvent.modalData;
                titleText.text = shownData.titleText;
                bodyText.text = shownData.bodyText;
                // The first button is shown only for the one-button type, but its label is set
                // either way.
                buttonOne.SetActive(shownData.buttonType == GenericModalData.ButtonType.OneButton);
                buttonOneText.text = shownData.buttonOneText;
                closeButton.SetActive(shownData.showClose);
                modalRoot.SetActive(true);
            }
        }

        public void HandleButtonOne()
        {
            // Dismissed first, so the action may show another modal.
            GenericModalData data = shownData;
            HandleClose();
            if (data.buttonOneAction != null)
            {
                data.buttonOneAction.Run();
            }
        }

        public void HandleClose()
        {
            shownData = null;
            modalRoot.SetActive(false);
        }
    }
}
