// Stand-in for Unity's PointerEventData (UnityEngine.EventSystems); not the engine.
namespace UnityEngine.EventSystems
{
    public class PointerEventData
    {
        public enum InputButton
        {
            Left = 0,
            Right = 1,
            Middle = 2,
        }

        public Vector2 position { get; set; }

        public InputButton button { get; set; }
    }
}
