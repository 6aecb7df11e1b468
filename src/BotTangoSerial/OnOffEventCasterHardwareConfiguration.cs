namespace BotTangoSerial
{
    using System;

    /// <summary>
    /// An on/off effector; its starting state is read each time it is registered.
    /// </summary>
    public class OnOffEventCasterHardwareConfiguration : ISerialHardwareConfiguration
    {
        public string identifier { get; private set; }
        private readonly Func<bool> getStartingOn;

        public OnOffEventCasterHardwareConfiguration(string identifier, Func<bool> getStartingOn)
        {
            this.identifier = identifier;
            this.getStartingOn = getStartingOn;
        }

        public string GetRegisterCommand()
        {
            return "register onoff " + (getStartingOn() ? "1 " : "0 ") + identifier;
        }
    }
}
