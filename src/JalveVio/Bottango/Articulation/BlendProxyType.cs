namespace JalveVio.Bottango.Articulation
{
    /// <summary>
    /// The dimensions a pose blend blends over: X only, or X and Y.
    /// </summary>
    public enum BlendProxyType
    {
        X_only,
        XY
    }
}
