namespace JalveVio.Bottango.Articulation
{
    /// <summary>
    /// A normalized movement (0 to 1) with the Bezier handles of the curves on either side.
    /// </summary>
    public class MovementKeyframe : BotKeyframe
    {
        /// <summary>
        /// A linear side's handle points a third of the way to the neighbouring keyframe, so that
        /// side of the curve is a straight line; Free handles are set by the user.
        /// </summary>
        public enum KeyframeHandleType
        {
            LinearBoth,
            LinearIn,
            LinearOut,
            Free
        }

        public float Movement { get; set; }
        public KeyframeHandleType HandleType { get; set; }
        public Tangent InTangent { get; set; }
        public Tangent OutTangent { get; set; }

        public MovementKeyframe(int frame, float movement) : base(frame)
        {
            Movement = movement;
            HandleType = KeyframeHandleType.LinearBoth;
        }
    }
}
