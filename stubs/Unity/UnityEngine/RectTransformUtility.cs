// Stand-in for Unity's RectTransformUtility (UnityEngine); not the engine.
namespace UnityEngine
{
    public static class RectTransformUtility
    {
        /// <summary>localPoint = screenPoint minus the rect's world position; always true.</summary>
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = screenPoint - (Vector2)rect.position;
            return true;
        }
    }
}
