/*
 * Hosts the hardware panel, which has three modes (status, configure and log), each made of a tab,
 * a content group and a marker object, with exactly one mode visible at a time. Configure opens
 * the panel in status mode, then sets up the child status, ports, drivers, details and log views,
 * handing the details view the default controller. CreateController adds a controller, broadcasts
 * it as selected so listening views follow it, and records the creation together with its list
 * index on the undo stack.
 */
using Bottango.Scripts.UI;
using BotTangoSerial;
using TMPro;
using JalveVio.Bottango.UI;
using JalveVio.Core.Events;
using JalveVio.Core.UI;
using UnityEngine;

public class HardwareMenu : BaseMenu
{
    [SerializeField] HardwareMenuPortsList portsList;
    [SerializeField] HardwareMenuDriversList driversList;
    [SerializeField] HardwareMenuDriverDetails driverDetails;
    [SerializeField] HardwareStatusMenu statusMenu;
    [SerializeField] HardwareLogMenu driverLogMenu;

    [SerializeField] GameObject statusGroup;
    [SerializeField] GameObject configureGroup;
    [SerializeField] GameObject logGroup;

    [SerializeField] ModeTab statusTab;
    [SerializeField] ModeTab configureTab;
    [SerializeField] ModeTab logTab;

    [SerializeField] GameObject configureNose;
    [SerializeField] GameObject logNose;
    [SerializeField] GameObject statusNose;

    public override void Configure()
    {
        base.Configure();

        // Every call starts in status mode, whatever mode was showing before; SetStatus also
        // rebuilds the status view, which happens here before statusMenu.Configure runs.
        SetStatus();

        statusMenu.Configure();

        portsList.Configure();
        driversList.Configure();
        driverDetails.Configure(SerialCommsManager.Instance.GetDefaultController());
        driverLogMenu.Configure();
    }

    public override void OnDestroy()
    {
        // Forwards destruction to the log view, the only child that is told about it here.
        driverLogMenu.OnDestroy();
    }

    public void CreateController()
    {
        SerialController controller = SerialCommsManager.Instance.CreateController("New Driver");
        // The selection goes out before the undo record is registered, so views already show the
        // new driver when the record is made.
        EventsManager.Instance.SendEvent(new UIEvent_ControllerSelected(controller));

        // The index is read after creation, so it is the new controller's position in the full
        // list.
        ControllerCreatedCommandState commandState = new ControllerCreatedCommandState(
            controller,
            SerialCommsManager.Instance.GetAllControllers().IndexOf(controller)
            );
        StudioUndo.Instance.RegisterCommandState(commandState);
    }

    public void SetStatus()
    {
        configureTab.SetActive(false);
        configureGroup.SetActive(false);
        configureNose.SetActive(false);

        logTab.SetActive(false);
        logGroup.SetActive(false);
        logNose.SetActive(false);

        statusTab.SetActive(true);
        statusGroup.SetActive(true);
        statusNose.SetActive(true);

        // Only status mode rebuilds its view on entry; SetConfigure and SetLog just switch
        // visibility.
        statusMenu.Rebuild();
    }
    public void SetConfigure()
    {
        configureTab.SetActive(true);
        configureGroup.SetActive(true);
        configureNose.SetActive(true);

        logTab.SetActive(false);
        logGroup.SetActive(false);
        logNose.SetActive(false);

        statusTab.SetActive(false);
        statusGroup.SetActive(false);
        statusNose.SetActive(false);
    }
    public void SetLog()
    {
        configureTab.SetActive(false);
        configureGroup.SetActive(false);
        configureNose.SetActive(false);

        logTab.SetActive(true);
        logGroup.SetActive(true);
        logNose.SetActive(true);

        statusTab.SetActive(false);
        statusGroup.SetActive(false);
        statusNose.SetActive(false);
    }

}
