namespace JalveVio.Bottango.Articulation
{
    /// <summary>
    /// A PartView that adds nothing of its own.
    /// </summary>
    public class TriggerEventCasterView : PartView
    {
    }
}
