namespace BotTangoSerial
{
    /// <summary>
    /// How a driver reaches its board: a serial port, or a network socket the board connects to.
    /// </summary>
    public enum SerialCommunicationType
    {
        Serial,
        NetworkedSockets
    }
}
