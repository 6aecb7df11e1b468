/*
 * A part view for an IK chain that adds nothing to PartView.
 */
namespace JalveVio.Bottango.Articulation
{
    public class IKChainView : PartView
    {
    }
}
