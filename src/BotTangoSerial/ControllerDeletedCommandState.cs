namespace BotTangoSerial
{
    using System.Collections.Generic;

    /// <summary>
    /// A driver deleted: reverting puts it back at its index with its settings and takes its
    /// effectors back from the default driver.
    /// </summary>
    public class ControllerDeletedCommandState : ICommandState
    {
        public SerialController controller { get; private set; }
        private readonly int index;
        private readonly SerialControllerMetaData metaData;
        private List<IHardwareEffector> orphanedEffectors;

        public ControllerDeletedCommandState(SerialController controller, int index, SerialControllerMetaData metaData, List<IHardwareEffector> orphanedEffectors)
        {
            this.controller = controller;
            this.index = index;
            this.metaData = metaData;
            this.orphanedEffectors = orphanedEffectors;
        }

        public void Apply()
        {
            orphanedEffectors = SerialCommsManager.Instance.DeleteController(controller);
        }

        public void Revert()
        {
            SerialCommsManager.Instance.RestoreController(controller, index, metaData, orphanedEffectors);
        }
    }
}
