/*
 * Builds one text line per controller from SerialCommsManager's metadata. Configure registers for
 * events before the first build. After that, status, name, selection and undo stack changes
 * rebuild the list, but only while the menu is active in the hierarchy.
 */
using System.Collections.Generic;
using BotTangoSerial;
using JalveVio.Bottango.UI;
using JalveVio.Core.Events;
using TMPro;
using UnityEngine;

/// <summary>
/// A line per driver with its name and status, rebuilt while shown as drivers change.
/// </summary>
public class HardwareStatusMenu : MonoBehaviour, IEventResponder
{
    [SerializeField] TextMeshProUGUI lineTemplate;
    [SerializeField] Transform lineParent;

    /// <summary>
    /// These lines are owned here and destroyed on every rebuild.
    /// </summary>
    readonly List<TextMeshProUGUI> lines = new List<TextMeshProUGUI>();

    public void Configure()
    {
        EventsManager.Instance.RegisterResponder(this, true);
        Rebuild();
    }

    private void OnDestroy()
    {
        if (EventsManager.Instance != null)
        {
            EventsManager.Instance.RegisterResponder(this, false);
        }
    }

    public void Rebuild()
    {
        // Discarding every line and recreating them keeps the order of GetAllControllers, and
        // drops lines of deleted drivers.
        foreach (TextMeshProUGUI line in lines)
        {
            Destroy(line.gameObject);
        }
        lines.Clear();
        foreach (SerialController controller in SerialCommsManager.Instance.GetAllControllers())
        {
            // Each listed controller needs an entry in controllerMetaData, because the dictionary
            // indexer throws for a missing key.
            SerialControllerMetaData metaData = SerialCommsManager.Instance.controllerMetaData[controller];
            TextMeshProUGUI line = Instantiate(lineTemplate, lineParent);
            // A driver named Board with status Ready reads "Board: Ready".
            line.text = metaData.Name + ": " + metaData.Status;
            line.gameObject.SetActive(true);
            lines.Add(line);
        }
    }

    public void HandleEvent(BaseEvent baseEvent)
    {
        // While hidden it waits for the menu's SetStatus to rebuild it.
        if (gameObject.activeInHierarchy && (baseEvent is UIEvent_ControllerStatusChanged || baseEvent is UIEvent_ControllerNameChanged
            || baseEvent is UIEvent_ControllerSelected || baseEvent is UIEvent_UndoStackChanged))
        {
            Rebuild();
        }
    }
}
