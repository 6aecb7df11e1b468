/*
 * Undoable change of a driver's port search query: the old query is read when constructed,
 * newQuery must be set before Apply, and both directions stop the driver.
 */
namespace BotTangoSerial
{
    /// <summary>
    /// A driver's port search query changed; the driver searches again with the query set.
    /// </summary>
    public class ControllerSearchQueryChangedCommandState : ICommandState
    {
        public string newQuery { private get; set; }
        private readonly string oldQuery;
        private readonly SerialController controller;
        private readonly SerialControllerMetaData metaData;

        public ControllerSearchQueryChangedCommandState(SerialController controller)
        {
            this.controller = controller;
            metaData = SerialCommsManager.Instance.controllerMetaData[controller];
            oldQuery = metaData.SearchQuery;
        }

        public void Apply()
        {
            metaData.SearchQuery = newQuery;
            // Stopping zeroes the retry time, so a live driver searches with the new query on the
            // next frame.
            SerialCommsManager.Instance.StopController(controller);
        }

        public void Revert()
        {
            metaData.SearchQuery = oldQuery;
            SerialCommsManager.Instance.StopController(controller);
        }
    }
}
