/*
 * Undoable baud-rate change: set newRate, then Apply. Apply and Revert both write a rate to the
 * driver's settings and stop the driver, so a live driver reopens at that rate on the next frame.
 */
namespace BotTangoSerial
{
    /// <summary>
    /// A driver's baud rate changed; the driver reconnects at the rate set.
    /// </summary>
    public class ControllerBaudRateChangedComandState : ICommandState
    {
        /// <summary>
        /// Must be set before Apply, which otherwise writes 0.
        /// </summary>
        public int newRate { private get; set; }
        private readonly int oldRate;
        private readonly SerialController controller;
        private readonly SerialControllerMetaData metaData;

        public ControllerBaudRateChangedComandState(SerialController controller)
        {
            this.controller = controller;
            metaData = SerialCommsManager.Instance.controllerMetaData[controller];
            oldRate = metaData.BaudRate;
        }

        public void Apply()
        {
            metaData.BaudRate = newRate;
            SerialCommsManager.Instance.StopController(controller);
        }

        public void Revert()
        {
            metaData.BaudRate = oldRate;
            SerialCommsManager.Instance.StopController(controller);
        }
    }
}
