/*
 * Undoable driver creation; the constructor reads the driver's settings, which must already be
 * registered. Revert deletes the driver and keeps the effectors handed to the default driver.
 * Apply reinserts the driver at its index with those settings and effectors.
 */
namespace BotTangoSerial
{
    using System.Collections.Generic;

    /// <summary>
    /// A driver created at an index: reverting deletes it, applying puts it back with its settings.
    /// </summary>
    public class ControllerCreatedCommandState : ICommandState
    {
        public SerialController controller { get; private set; }
        private readonly int index;
        private readonly SerialControllerMetaData metaData;
        /// <summary>
        /// Empty until the first Revert fills it.
        /// </summary>
        private List<IHardwareEffector> effectors = new List<IHardwareEffector>();

        public ControllerCreatedCommandState(SerialController controller, int index)
        {
            this.controller = controller;
            this.index = index;
            metaData = SerialCommsManager.Instance.controllerMetaData[controller];
        }

        public void Apply()
        {
            SerialCommsManager.Instance.RestoreController(controller, index, metaData, effectors);
        }

        public void Revert()
        {
            effectors = SerialCommsManager.Instance.DeleteController(controller);
        }
    }
}
