namespace BotTangoSerial
{
    /// <summary>
    /// An event caster's effector on its driver's board.
    /// </summary>
    public class SerialEffector : IHardwareEffector
    {
        /// <summary>
        /// The driver the effector is on; it changes when its driver is deleted.
        /// </summary>
        public SerialController Controller { get; internal set; }
        internal readonly ISerialHardwareConfiguration configuration;
        internal bool started;

        internal SerialEffector(SerialController controller, ISerialHardwareConfiguration configuration)
        {
            Controller = controller;
            this.configuration = configuration;
        }

        /// <summary>
        /// Registers the effector on the board now if connected, and again after each reconnect.
        /// </summary>
        public void Start()
        {
            started = true;
            Controller.SendCommand(configuration.GetRegisterCommand());
        }

        public void SetOn(bool on)
        {
            Controller.SendCommand("set " + (on ? "1 " : "0 ") + configuration.identifier);
        }

        public void Fire()
        {
            Controller.SendCommand("fire " + configuration.identifier);
        }
    }
}
