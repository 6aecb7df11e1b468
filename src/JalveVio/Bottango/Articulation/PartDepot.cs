// SHELL: written by the parts issue (4).
namespace JalveVio.Bottango.Articulation
{
    using System.Collections.Generic;

    public class PartDepot
    {
        public static PartDepot Instance { get; private set; }

        public List<IAnimatable> GetAllAnimatables()
        {
            return new List<IAnimatable>();
        }
    }
}
