// Stand-in for Unity's RectTransform (UnityEngine); not the engine.
namespace UnityEngine
{
    /// <summary>The transform of every GameObject here; anchoredPosition is localPosition's x and y.</summary>
    public class RectTransform : Transform
    {
        public Vector2 anchoredPosition
        {
            get => localPosition;
            set => localPosition = new Vector3(value.x, value.y, localPosition.z);
        }

        public Vector2 sizeDelta { get; set; }
    }
}
