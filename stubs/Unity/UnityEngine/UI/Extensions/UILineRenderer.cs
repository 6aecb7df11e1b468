// Stand-in for Unity UI Extensions' UILineRenderer (UnityEngine.UI.Extensions); not the engine.
namespace UnityEngine.UI.Extensions
{
    public class UILineRenderer : Graphic
    {
        public Vector2[] Points { get; set; } = new Vector2[0];

        public int BezierSegmentsPerCurve { get; set; } = 10;

        public Sprite sprite { get; set; }

        public float maxValidSlope { get; set; }

        public bool invalidIfGreaterThanSlope { get; set; }

        public Vector2 yMinMax { get; set; }
    }
}
