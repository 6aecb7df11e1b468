/*
 * Undoable change of a driver's live-on-launch flag; the old value is read when constructed, and
 * newValue must be set before Apply.
 */
namespace BotTangoSerial
{
    /// <summary>
    /// A driver's live-on-launch setting changed.
    /// </summary>
    public class ControllerLiveOnLaunchChangedCommandState : ICommandState
    {
        public bool newValue { private get; set; }
        private readonly bool oldValue;
        private readonly SerialControllerMetaData metaData;

        public ControllerLiveOnLaunchChangedCommandState(SerialController controller)
        {
            metaData = SerialCommsManager.Instance.controllerMetaData[controller];
            oldValue = metaData.LiveOnLaunch;
        }

        public void Apply()
        {
            // Only the setting changes; the driver is neither stopped nor reopened.
            metaData.LiveOnLaunch = newValue;
        }

        public void Revert()
        {
            metaData.LiveOnLaunch = oldValue;
        }
    }
}
