namespace JalveVio.Bottango
{
    /// <summary>
    /// Something a SelectionSet can hold: keyframes, parts, tracks.
    /// </summary>
    public interface ISelectable
    {
    }
}
