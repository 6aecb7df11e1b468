namespace BotTangoSerial
{
    /// <summary>
    /// A driver's settings, as the hardware menu shows and edits them, and its connection status.
    /// </summary>
    public class SerialControllerMetaData
    {
        public string Name { get; set; }
        public bool Disabled { get; internal set; } = true;
        public bool LiveOnLaunch { get; set; }
        public SerialCommunicationType communicationType { get; set; } = SerialCommunicationType.Serial;
        public int BaudRate { get; set; } = 115200;
        public bool UseExactPath { get; set; }
        public string SearchQuery { get; set; } = "";
        public string SearchExactPath { get; set; } = "";

        /// <summary>
        /// While paused (its query being edited) a live driver makes no connection attempts.
        /// </summary>
        public bool Paused { get; set; }

        public NetworkedAnimationStrategy networkedAnimationStrategy { get; set; } = NetworkedAnimationStrategy.Sampled;
        public int networkedSampleRate { get; set; } = 30;
        public int networkPort { get; set; } = 59225;

        public SerialControllerStatus Status { get; internal set; } = SerialControllerStatus.ControllerNotLive;
        public string LastOpenedPort { get; internal set; } = "";
        public string LastSuccessfulPort { get; internal set; } = "";
        public string DriverVersion { get; internal set; } = "";
        public string errorString { get; internal set; } = "";
    }
}
