/*
 * Lists the machine's port names as labels cloned from a template, and passes a clicked label's
 * text to the callback carried by UIEvent_PortIndicationBegun. The callback is kept until
 * UIEvent_PortIndicationEnd clears it. While it is set the prompt shows and clicks are relayed;
 * otherwise clicks do nothing.
 */
using System;
using System.Collections.Generic;
using BotTangoSerial;
using JalveVio.Bottango.UI;
using JalveVio.Core.Events;
using TMPro;
using UnityEngine;

/// <summary>
/// The machine's ports. While a port indication runs, clicking a port hands its name to the
/// indication.
/// </summary>
public class HardwareMenuPortsList : MonoBehaviour, IEventResponder
{
    [SerializeField] TextMeshProUGUI portTemplate;
    [SerializeField] Transform portParent;
    [SerializeField] GameObject indicationPrompt;

    readonly List<TextMeshProUGUI> portLabels = new List<TextMeshProUGUI>();

    /// <summary>
    /// Null whenever no indication runs; only HandleEvent sets or clears it.
    /// </summary>
    Action<string> onPortChosen;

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
        // Old labels are destroyed before relisting, so repeated Configure calls leave no
        // duplicates.
        foreach (TextMeshProUGUI portLabel in portLabels)
        {
            Destroy(portLabel.gameObject);
        }
        portLabels.Clear();
        foreach (string portName in SerialCommsManager.Instance.GetPortNames())
        {
            TextMeshProUGUI portLabel = Instantiate(portTemplate, portParent);
            portLabel.text = portName;
            portLabel.gameObject.SetActive(true);
            portLabels.Add(portLabel);
        }
        // The prompt follows the callback, so a Configure outside an indication hides it.
        indicationPrompt.SetActive(onPortChosen != null);
    }

    public void HandleEvent(BaseEvent baseEvent)
    {
        if (baseEvent is UIEvent_PortIndicationBegun indicationBegun)
        {
            // Listed again, as ports come and go.
            onPortChosen = indicationBegun.onPortChosen;
            // The callback is stored before Configure so that the prompt shows.
            Configure();
        }
        else if (baseEvent is UIEvent_PortIndicationEnd)
        {
            onPortChosen = null;
            indicationPrompt.SetActive(false);
        }
    }

    /// <summary>
    /// Wired to each port's button, with that port's label.
    /// </summary>
    public void HandlePortClick(TextMeshProUGUI portLabel)
    {
        if (onPortChosen != null)
        {
            // The label text is the port name set in Configure.
            onPortChosen.Invoke(portLabel.text);
        }
    }
}
