namespace BotTangoSerial
{
    /// <summary>
    /// A driver switched between searching and an exact path. Switching to search clears the
    /// exact path, so the old path is captured too.
    /// </summary>
    public class ControllerSearchTypeChangedCommandState : ICommandState
    {
        public bool newUseExact { private get; set; }
        private readonly bool oldUseExact;
        private readonly string oldExactPath;
        private readonly SerialController controller;
        private readonly SerialControllerMetaData metaData;

        public ControllerSearchTypeChangedCommandState(SerialController controller)
        {
            this.controller = controller;
            metaData = SerialCommsManager.Instance.controllerMetaData[controller];
            oldUseExact = metaData.UseExactPath;
            oldExactPath = metaData.SearchExactPath;
        }

        public void Apply()
        {
            metaData.UseExactPath = newUseExact;
            if (!newUseExact)
            {
                metaData.SearchExactPath = "";
            }
            SerialCommsManager.Instance.StopController(controller);
        }

        public void Revert()
        {
            metaData.UseExactPath = oldUseExact;
            metaData.SearchExactPath = oldExactPath;
            SerialCommsManager.Instance.StopController(controller);
        }
    }
}
