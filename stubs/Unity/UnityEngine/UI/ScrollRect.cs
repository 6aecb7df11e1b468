// Stand-in for Unity's ScrollRect (UnityEngine.UI); not the engine.
namespace UnityEngine.UI
{
    public class ScrollRect : MonoBehaviour
    {
        public Vector2 normalizedPosition { get; set; }
    }
}
