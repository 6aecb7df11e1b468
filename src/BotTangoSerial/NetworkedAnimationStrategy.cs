namespace BotTangoSerial
{
    /// <summary>
    /// How a networked driver is sent animation: sampled values or whole curves.
    /// </summary>
    public enum NetworkedAnimationStrategy
    {
        Sampled,
        Curves
    }
}
