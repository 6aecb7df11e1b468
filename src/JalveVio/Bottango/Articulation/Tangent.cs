namespace JalveVio.Bottango.Articulation
{
    /// <summary>
    /// A Bezier handle as an offset from its keyframe: X in seconds, Y in normalized movement.
    /// </summary>
    public struct Tangent
    {
        public float X;
        public float Y;

        public Tangent(float x, float y)
        {
            X = x;
            Y = y;
        }
    }
}
