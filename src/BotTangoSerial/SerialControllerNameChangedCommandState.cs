/*
 * Records a driver's rename for undo: Apply writes newName to the driver's settings, and Revert
 * writes back the name those settings held when the state was made.
 */
namespace BotTangoSerial
{
    /// <summary>
    /// A driver renamed: the old name is captured when the state is made.
    /// </summary>
    public class SerialControllerNameChangedCommandState : ICommandState
    {
        public SerialController controller { get; private set; }
        public string oldName { get; private set; }
        /// <summary>
        /// Set before Apply; until then it is null.
        /// </summary>
        public string newName { get; set; }
        private readonly SerialControllerMetaData metaData;

        public SerialControllerNameChangedCommandState(SerialController controller)
        {
            this.controller = controller;
            // The settings are looked up once, so Apply and Revert both write to the object found
            // here.
            metaData = SerialCommsManager.Instance.controllerMetaData[controller];
            oldName = metaData.Name;
        }

        public void Apply()
        {
            metaData.Name = newName;
        }

        public void Revert()
        {
            metaData.Name = oldName;
        }
    }
}
