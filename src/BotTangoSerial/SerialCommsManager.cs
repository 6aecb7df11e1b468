/*
 * Keeps the ordered list of serial or networked drivers, with one settings object per driver, and
 * decides when and how each port is opened. Creating, restoring and deleting drivers keep the list
 * and the settings map in step, and a deleted driver hands its effectors to the driver at index 0.
 * Each frame, Update counts down the timer of each driver that should be live but is not open, and
 * attempts an open when the timer runs out. An attempt checks the master switch, the driver's own
 * switch and whether the port is free.
 */
namespace BotTangoSerial
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.IO.Ports;
    using UnityEngine;

    /// <summary>
    /// Owns the drivers, in order, the first being the default one that always exists. Live drivers
    /// that are not open are retried every frame their retry interval has run out.
    /// </summary>
    public class SerialCommsManager : MonoBehaviour
    {
        /// <summary>
        /// Seconds between open attempts; at 50 frames per second of 0.02 s, this is 100 frames.
        /// </summary>
        internal const float RetryInterval = 2f;

        /// <summary>
        /// Set in Awake, so it is null before this component wakes and points to the last one
        /// woken.
        /// </summary>
        public static SerialCommsManager Instance { get; private set; }

        /// <summary>
        /// Every driver in the list has an entry here: Restore adds it, Delete removes it, and most
        /// methods index it without checking.
        /// </summary>
        public Dictionary<SerialController, SerialControllerMetaData> controllerMetaData { get; } = new Dictionary<SerialController, SerialControllerMetaData>();

        /// <summary>
        /// Ports the machine does not list, such as pseudo-terminals, searched like its own.
        /// </summary>
        public List<string> virtualPorts = new List<string>();

        private readonly List<SerialController> controllers = new List<SerialController>();
        private bool masterLive = true;

        private void Awake()
        {
            Instance = this;
            CreateController("Default Driver");
        }

        private void Update()
        {
            // Iterates a copy so the list can change during an open attempt without breaking the
            // loop.
            foreach (SerialController controller in controllers.ToArray())
            {
                SerialControllerMetaData metaData = controllerMetaData[controller];
                if (masterLive && !metaData.Disabled && !metaData.Paused && !controller.IsOpen)
                {
                    controller.retryTime -= Time.deltaTime;
                    // From 2 s, 100 frames of 0.02 s bring the timer to zero and trigger an
                    // attempt, which sets it back to 2.
                    if (controller.retryTime <= 0f)
                    {
                        AttemptOpenSerialController(controller);
                    }
                }
                controller.Update(Time.deltaTime);
            }
        }

        private void OnDestroy()
        {
            foreach (SerialController controller in controllers)
            {
                controller.Close();
            }
        }

        public SerialController GetDefaultController()
        {
            return controllers[0];
        }

        public List<SerialController> GetAllControllers()
        {
            return new List<SerialController>(controllers);
        }

        public SerialController CreateController(string name)
        {
            SerialController controller = new SerialController();
            // A new driver goes at the end with no effectors and tries to open at once.
            RestoreController(controller, controllers.Count, new SerialControllerMetaData { Name = name }, new List<IHardwareEffector>());
            return controller;
        }

        /// <summary>
        /// Puts a driver (back) at the index with its settings and effectors.
        /// </summary>
        internal void RestoreController(SerialController controller, int index, SerialControllerMetaData metaData, List<IHardwareEffector> effectors)
        {
            controller.metaData = metaData;
            // An index past the end is clamped: restoring at 5 with 3 drivers inserts at 3.
            controllers.Insert(Math.Min(index, controllers.Count), controller);
            controllerMetaData[controller] = metaData;
            foreach (IHardwareEffector effector in effectors)
            {
                // Each effector is cast to SerialEffector, so an effector of any other type makes
                // this throw.
                controller.Adopt((SerialEffector)effector);
            }
            AttemptOpenSerialController(controller);
        }

        /// <summary>
        /// Stops and removes the driver; its effectors move to the default driver and are returned.
        /// </summary>
        public List<IHardwareEffector> DeleteController(SerialController controller)
        {
            // Stop comes before removal because StopController reads this driver's settings entry,
            // which the next lines remove.
            StopController(controller);
            controllers.Remove(controller);
            controllerMetaData.Remove(controller);
            // The effectors are copied before they are handed over, and the loop walks an array,
            // so the returned list keeps them whatever adopting does to controller.effectors.
            List<IHardwareEffector> orphanedEffectors = new List<IHardwareEffector>(controller.effectors);
            foreach (SerialEffector effector in controller.effectors.ToArray())
            {
                GetDefaultController().Adopt(effector);
            }
            return orphanedEffectors;
        }

        public void SetControllerLive(SerialController controller, bool live)
        {
            controllerMetaData[controller].Disabled = !live;
            // Turning a driver live attempts an open at once rather than waiting for its timer.
            if (live)
            {
                AttemptOpenSerialController(controller);
            }
            else
            {
                StopController(controller);
            }
        }

        /// <summary>
        /// Switches every driver off (MasterNotLive) or back on to the drivers' own live settings.
        /// </summary>
        public void SetMasterLive(bool live)
        {
            // With the master switch off, each driver is stopped with status MasterNotLive; when
            // it is turned on, each attempt sets the driver's own status, such as
            // ControllerNotLive for a disabled one.
            masterLive = live;
            foreach (SerialController controller in controllers.ToArray())
            {
                if (live)
                {
                    AttemptOpenSerialController(controller);
                }
                else
                {
                    StopController(controller);
                }
            }
        }

        /// <summary>
        /// Closes the driver's port; a live driver opens it again on the next frame.
        /// </summary>
        public void StopController(SerialController controller)
        {
            // Read before Close, so PortStillClosing is set only for a driver that was open; one
            // that was not keeps its status.
            bool wasOpen = controller.IsOpen;
            controller.Close();
            // Zero makes the next Update attempt an open at once for a live, unpaused driver.
            controller.retryTime = 0f;
            if (!masterLive)
            {
                controller.SetStatus(SerialControllerStatus.MasterNotLive);
            }
            else if (controllerMetaData[controller].Disabled)
            {
                controller.SetStatus(SerialControllerStatus.ControllerNotLive);
            }
            else if (wasOpen)
            {
                controller.SetStatus(SerialControllerStatus.PortStillClosing);
            }
        }

        public void AttemptOpenSerialController(SerialController controller)
        {
            SerialControllerMetaData metaData = controllerMetaData[controller];
            // Every outcome waits the full interval unless a branch below changes it.
            controller.retryTime = RetryInterval;
            if (!masterLive)
            {
                controller.SetStatus(SerialControllerStatus.MasterNotLive);
            }
            else if (metaData.Disabled)
            {
                controller.SetStatus(SerialControllerStatus.ControllerNotLive);
            }
            else if (controller.IsOpen)
            {
                return;
            }
            else if (!controller.closing.IsCompleted)
            {
                // A port still closing is retried on the very next frame instead of after 2 s.
                controller.retryTime = 0f;
                controller.SetStatus(SerialControllerStatus.PortStillClosing);
            }
            else if (metaData.communicationType == SerialCommunicationType.NetworkedSockets)
            {
                // A networked driver collides when another driver's openPort equals "tcp:" plus
                // its port, such as "tcp:8080" for port 8080.
                if (IsOpenElsewhere(controller, "tcp:" + metaData.networkPort))
                {
                    controller.SetStatus(SerialControllerStatus.CollidedController);
                }
                else
                {
                    controller.OpenNetwork();
                }
            }
            else
            {
                OpenSerialPort(controller, metaData);
            }
        }

        private void OpenSerialPort(SerialController controller, SerialControllerMetaData metaData)
        {
            string portName = metaData.SearchExactPath;
            if (metaData.UseExactPath)
            {
                if (string.IsNullOrEmpty(portName))
                {
                    controller.SetStatus(SerialControllerStatus.BadExactPort);
                    return;
                }
                // An exact path counts when it is listed among the ports or exists as a file, such
                // as a device path.
                if (!GetPortNames().Contains(portName) && !File.Exists(portName))
                {
                    controller.SetStatus(SerialControllerStatus.NoPort);
                    return;
                }
            }
            else
            {
                if (string.IsNullOrEmpty(metaData.SearchQuery))
                {
                    controller.SetStatus(SerialControllerStatus.EmptyQuery);
                    return;
                }
                List<string> hits = SearchPorts(metaData.SearchQuery);
                if (hits.Count != 1)
                {
                    // No hit gives NoPort and two or more give MultipleQueryHits; a query of "usb"
                    // matching both "/dev/ttyUSB0" and "/dev/ttyUSB1" gives the latter.
                    controller.SetStatus(hits.Count == 0 ? SerialControllerStatus.NoPort : SerialControllerStatus.MultipleQueryHits);
                    return;
                }
                portName = hits[0];
                // Another driver whose own search picks exactly this port blocks it, even if that
                // driver is not open.
                if (controllers.Exists(other => other != controller && TakesBySearch(other, portName)))
                {
                    controller.SetStatus(SerialControllerStatus.CollidedQuery);
                    return;
                }
            }
            // Both exact and searched ports are refused when another driver already has them open.
            if (IsOpenElsewhere(controller, portName))
            {
                controller.SetStatus(SerialControllerStatus.CollidedController);
                return;
            }
            controller.OpenSerial(portName);
        }

        /// <summary>
        /// Whether another live serial driver's search finds exactly this port.
        /// </summary>
        private bool TakesBySearch(SerialController other, string portName)
        {
            SerialControllerMetaData metaData = controllerMetaData[other];
            // Disabled, exact-path, non-serial and empty-query drivers never claim a port by
            // search; the master switch and pausing are not checked here.
            if (metaData.Disabled || metaData.UseExactPath || metaData.communicationType != SerialCommunicationType.Serial ||
                string.IsNullOrEmpty(metaData.SearchQuery))
            {
                return false;
            }
            List<string> hits = SearchPorts(metaData.SearchQuery);
            return hits.Count == 1 && hits[0] == portName;
        }

        private bool IsOpenElsewhere(SerialController controller, string port)
        {
            return controllers.Exists(other => other != controller && other.openPort == port);
        }

        private List<string> SearchPorts(string query)
        {
            // Matching is a case-insensitive substring test, so "usb" matches "/dev/ttyUSB0".
            return GetPortNames().FindAll(port => port.Contains(query, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// The machine's serial ports and the virtual ports.
        /// </summary>
        public List<string> GetPortNames()
        {
            List<string> ports = new List<string>(SerialPort.GetPortNames());
            ports.AddRange(virtualPorts);
            return ports;
        }
    }
}
