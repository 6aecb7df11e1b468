/*
 * Shows one serial controller's log as a single text, redrawn in full each time that controller
 * reports a line. Configure registers for events and shows the last selected controller, or the
 * default one if no selection has been sent yet; a later UIEvent_ControllerSelected moves the one
 * OnLog subscription to the new controller. OnDestroy drops both the subscription and the
 * registration.
 */
using BotTangoSerial;
using JalveVio.Bottango.UI;
using JalveVio.Core.Events;
using TMPro;
using UnityEngine;

/// <summary>
/// The selected driver's log, line by line as it arrives.
/// </summary>
public class HardwareLogMenu : MonoBehaviour, IEventResponder
{
    [SerializeField] TextMeshProUGUI logText;

    SerialController shownController;

    public void Configure()
    {
        EventsManager.Instance.RegisterResponder(this, true);
        UIEvent_ControllerSelected selectedEvent = EventsManager.Instance.GetLastSentEvent<UIEvent_ControllerSelected>();
        Show(selectedEvent != null ? selectedEvent.controller : SerialCommsManager.Instance.GetDefaultController());
    }

    void Show(SerialController controller)
    {
        if (shownController != null)
        {
            // Unsubscribing first keeps only one controller feeding the text, so a previously
            // shown controller cannot overwrite it.
            shownController.OnLog -= HandleLog;
        }
        shownController = controller;
        shownController.OnLog += HandleLog;
        // The null line only forces a first draw, since HandleLog ignores its argument.
        HandleLog(null);
    }

    void HandleLog(string line)
    {
        // Rejoining the whole log on every line keeps the text equal to the full log.
        logText.text = string.Join("\n", shownController.log);
    }

    public void HandleEvent(BaseEvent baseEvent)
    {
        if (baseEvent is UIEvent_ControllerSelected selectedEvent)
        {
            Show(selectedEvent.controller);
        }
    }

    /// <summary>
    /// Called by the hardware menu as it goes, and by Unity as this goes.
    /// </summary>
    public void OnDestroy()
    {
        if (shownController != null)
        {
            shownController.OnLog -= HandleLog;
        }
        if (EventsManager.Instance != null)
        {
            EventsManager.Instance.RegisterResponder(this, false);
        }
    }
}
