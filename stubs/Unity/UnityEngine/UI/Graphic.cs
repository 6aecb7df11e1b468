// Stand-in for Unity's Graphic (UnityEngine.UI); not the engine.
namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public virtual Color color { get; set; } = Color.white;
    }
}
