namespace BotTangoSerial
{
    /// <summary>
    /// Where a driver stands in finding, opening and handshaking with its board.
    /// </summary>
    public enum SerialControllerStatus
    {
        NoPort,
        MasterNotLive,
        ControllerNotLive,
        BadExactPort,
        CollidedController,
        CollidedQuery,
        EmptyQuery,
        MultipleQueryHits,
        WaitingForHandshake,
        WaitingForNetworkConnection,
        NotAcceptingCommands,
        Resetting,
        HandshakeTimedOut,
        BadVersion,
        Connected,
        CantOpenPort,
        PortIsBusy,
        CommandUndelivered,
        PortStillClosing,
        MiscError
    }
}
