/*
 * A PartView subclass with no members of its own.
 */
namespace JalveVio.Bottango.Articulation
{
    public class OnOffEventCasterView : PartView
    {
    }
}
