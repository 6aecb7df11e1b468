// SHELL: written by the parts issue (4).
namespace JalveVio.Bottango.Articulation
{
    public class PoseBlend
    {
        public BlendProxyType blendDimensions;
    }
}
