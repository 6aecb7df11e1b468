// Stand-in for Unity's PointerEventData (UnityEngine.EventSystems); not the engine.
namespace UnityEngine.EventSystems
{
    public class PointerEventData
    {
        public Vector2 position { get; set; }
    }
}
