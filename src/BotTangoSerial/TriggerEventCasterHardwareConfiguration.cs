namespace BotTangoSerial
{
    /// <summary>
    /// A trigger effector, fired once per trigger target.
    /// </summary>
    public class TriggerEventCasterHardwareConfiguration : ISerialHardwareConfiguration
    {
        public string identifier { get; private set; }

        public TriggerEventCasterHardwareConfiguration(string identifier)
        {
            this.identifier = identifier;
        }

        public string GetRegisterCommand()
        {
            return "register trigger " + identifier;
        }
    }
}
