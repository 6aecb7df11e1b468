/*
 * Shows one serial controller's status by moving a transitionable object into a named state.
 * Configure sets the controller and refreshes at once; after that, Refresh runs on status-change
 * events for that same controller. Refresh reads the status from SerialCommsManager's controller
 * metadata and maps connected to "connected", the waiting, resetting and port-closing states to
 * "connecting", the two not-live states to "off", and anything else to "error".
 */
namespace JalveVio.Bottango.UI
{
    using BotTangoSerial;
    using Core.Events;
    using Core.Transitionable;
    using UnityEngine;

    /// <summary>
    /// Shows a driver's status as "connected", "connecting", "off" or "error", following its
    /// status changes.
    /// </summary>
    public class ControllerStatusIndicator : MonoBehaviour, IEventResponder
    {
        [SerializeField] TransitionableObject statusTransition;

        /// <summary>
        /// Null until Configure runs; Refresh does nothing while it is null.
        /// </summary>
        SerialController controller;

        private void Awake()
        {
            EventsManager.Instance.RegisterResponder(this, true);
        }

        private void OnDestroy()
        {
            if (EventsManager.Instance != null)
            {
                EventsManager.Instance.RegisterResponder(this, false);
            }
        }

        public void Configure(SerialController controller)
        {
            this.controller = controller;
            Refresh();
        }

        public void Refresh()
        {
            // A list cell refreshes when it is enabled, before it is given its driver.
            if (controller == null)
            {
                return;
            }
            switch (SerialCommsManager.Instance.controllerMetaData[controller].Status)
            {
                case SerialControllerStatus.Connected:
                    statusTransition.TransitionTo("connected");
                    break;
                case SerialControllerStatus.WaitingForHandshake:
                case SerialControllerStatus.WaitingForNetworkConnection:
                case SerialControllerStatus.Resetting:
                case SerialControllerStatus.PortStillClosing:
                    statusTransition.TransitionTo("connecting");
                    break;
                case SerialControllerStatus.MasterNotLive:
                case SerialControllerStatus.ControllerNotLive:
                    statusTransition.TransitionTo("off");
                    break;
                // Every status not listed above shows as error.
                default:
                    statusTransition.TransitionTo("error");
                    break;
            }
        }

        public void HandleEvent(BaseEvent baseEvent)
        {
            // Only events about this indicator's own controller cause a refresh.
            if (baseEvent is UIEvent_ControllerStatusChanged statusChanged && statusChanged.serialController == controller)
            {
                Refresh();
            }
        }
    }
}
