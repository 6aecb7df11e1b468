// SHELL: written by the animation model issue (5).
namespace JalveVio.Bottango.Articulation
{
    public abstract class BotKeyframe : ISelectable
    {
    }
}
