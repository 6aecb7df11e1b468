using System.Collections.Generic;
using BotTangoSerial;
using JalveVio.Bottango.UI;
using JalveVio.Core.Events;
using UnityEngine;

/// <summary>
/// The hardware menu's driver list: a HardwareMenuDriverCell per driver in the drivers' order,
/// kept in step as drivers are created, deleted, undone and redone.
/// </summary>
public class HardwareMenuDriversList : MonoBehaviour, IEventResponder
{
    [SerializeField] HardwareMenuDriverCell cellTemplate;
    [SerializeField] Transform cellParent;

    readonly Dictionary<SerialController, HardwareMenuDriverCell> cells = new Dictionary<SerialController, HardwareMenuDriverCell>();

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

    public void Configure()
    {
        Sync();
    }

    public void HandleEvent(BaseEvent baseEvent)
    {
        // Creating and deleting drivers, and their undo and redo, end in one of these.
        if (baseEvent is UIEvent_ControllerSelected || baseEvent is UIEvent_UndoStackChanged)
        {
            Sync();
        }
    }

    void Sync()
    {
        List<SerialController> controllers = SerialCommsManager.Instance.GetAllControllers();
        foreach (SerialController controller in new List<SerialController>(cells.Keys))
        {
            if (!controllers.Contains(controller))
            {
                Destroy(cells[controller].gameObject);
                cells.Remove(controller);
            }
        }

        UIEvent_ControllerSelected selectedEvent = EventsManager.Instance.GetLastSentEvent<UIEvent_ControllerSelected>();
        SerialController selected = selectedEvent != null ? selectedEvent.controller : SerialCommsManager.Instance.GetDefaultController();
        for (int i = 0; i < controllers.Count; i++)
        {
            if (!cells.TryGetValue(controllers[i], out HardwareMenuDriverCell cell))
            {
                cell = Instantiate(cellTemplate, cellParent);
                cell.gameObject.SetActive(true);
                cell.Configure(controllers[i]);
                // A cell made while a selection is being sent does not hear it.
                if (controllers[i] == selected)
                {
                    cell.SetSelected(true);
                }
                cells[controllers[i]] = cell;
            }
            cell.transform.SetSiblingIndex(i);
        }
    }
}
