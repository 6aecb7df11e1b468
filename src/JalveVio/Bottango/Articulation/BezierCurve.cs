namespace JalveVio.Bottango.Articulation
{
    using UnityEngine;

    /// <summary>
    /// A cubic Bezier of movement over time: x is seconds from the start of the clip, y is the
    /// normalized movement. The control points' x lie between the end points' x, so x rises with
    /// the curve parameter and each time has one movement. Operations give new curves.
    /// </summary>
    public class BezierCurve
    {
        private const int SOLVE_ITERATIONS = 32;

        private readonly Vector2[] points;

        public BezierCurve(Vector2 start, Vector2 startHandle, Vector2 endHandle, Vector2 end)
        {
            points = new Vector2[] { start, startHandle, endHandle, end };
        }

        private BezierCurve(Vector2[] points)
        {
            this.points = points;
        }

        public float StartTime => points[0].x;
        public float Duration => points[3].x - points[0].x;

        public Vector2 GetPoint(float t)
        {
            float u = 1f - t;
            float x = u * u * u * points[0].x + 3f * u * u * t * points[1].x + 3f * u * t * t * points[2].x + t * t * t * points[3].x;
            float y = u * u * u * points[0].y + 3f * u * u * t * points[1].y + 3f * u * t * t * points[2].y + t * t * t * points[3].y;
            return new Vector2(x, y);
        }

        public float Evaluate(float timeInSeconds)
        {
            return GetPoint(GetParameterAtTime(timeInSeconds)).y;
        }

        /// <summary>
        /// Keeps the part between the two times (clamped to the curve) with its exact shape.
        /// </summary>
        public BezierCurve Trim(float startTimeInSeconds, float endTimeInSeconds)
        {
            float from = GetParameterAtTime(Mathf.Max(startTimeInSeconds, StartTime));
            float to = GetParameterAtTime(Mathf.Min(endTimeInSeconds, StartTime + Duration));
            Vector2[] head = Split(points, to, true);
            return new BezierCurve(to > 0f ? Split(head, from / to, false) : head);
        }

        public BezierCurve Offset(float seconds)
        {
            Vector2[] moved = new Vector2[4];
            for (int i = 0; i < 4; i++)
            {
                moved[i] = new Vector2(points[i].x + seconds, points[i].y);
            }
            return new BezierCurve(moved);
        }

        /// <summary>
        /// Bisection on x, which rises with the parameter.
        /// </summary>
        private float GetParameterAtTime(float timeInSeconds)
        {
            float low = 0f;
            float high = 1f;
            for (int i = 0; i < SOLVE_ITERATIONS; i++)
            {
                float middle = (low + high) / 2f;
                if (GetPoint(middle).x < timeInSeconds)
                {
                    low = middle;
                }
                else
                {
                    high = middle;
                }
            }
            return (low + high) / 2f;
        }

        /// <summary>
        /// De Casteljau's split at t: the control points of the part before or after t.
        /// </summary>
        private static Vector2[] Split(Vector2[] p, float t, bool before)
        {
            Vector2 a = Lerp(p[0], p[1], t);
            Vector2 b = Lerp(p[1], p[2], t);
            Vector2 c = Lerp(p[2], p[3], t);
            Vector2 ab = Lerp(a, b, t);
            Vector2 bc = Lerp(b, c, t);
            Vector2 middle = Lerp(ab, bc, t);
            return before ? new Vector2[] { p[0], a, ab, middle } : new Vector2[] { middle, bc, c, p[3] };
        }

        private static Vector2 Lerp(Vector2 a, Vector2 b, float t)
        {
            return new Vector2(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t);
        }
    }
}
