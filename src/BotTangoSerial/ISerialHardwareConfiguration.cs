namespace BotTangoSerial
{
    /// <summary>
    /// What a board needs to register an effector.
    /// </summary>
    public interface ISerialHardwareConfiguration
    {
        string identifier { get; }

        /// <summary>
        /// The line that registers the effector on a board, with its state as of now.
        /// </summary>
        string GetRegisterCommand();
    }
}
