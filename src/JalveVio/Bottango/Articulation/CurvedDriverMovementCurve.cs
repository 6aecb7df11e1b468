/*
 * Presents a Bezier curve as a movement curve, taking its start and duration in seconds from the
 * curve itself. Trimming and offsetting swap in the curve those operations return rather than
 * editing the one held. An offset given in milliseconds is turned into seconds first.
 */
namespace JalveVio.Bottango.Articulation
{
    using System.Collections.Generic;

    /// <summary>
    /// A driver's movement along a Bezier curve, with the hardware effectors that carry it out.
    /// Trimming and offsetting replace the curve, so curves sharing one Bezier stay apart.
    /// </summary>
    public class CurvedDriverMovementCurve : IMovementCurve
    {
        private readonly IAnimatableDriver driver;
        public BezierCurve bezierCurve { get; private set; }
        public readonly List<IHardwareEffector> hardwareEffectors;

        public CurvedDriverMovementCurve(IAnimatableDriver driver, BezierCurve bezierCurve, List<IHardwareEffector> hardwareEffectors)
        {
            this.driver = driver;
            this.bezierCurve = bezierCurve;
            this.hardwareEffectors = hardwareEffectors;
        }

        public IAnimatableDriver GetAnimatableDriver()
        {
            return driver;
        }

        public float GetStartTimeInSeconds()
        {
            return bezierCurve.StartTime;
        }

        public float GetDurrationInSeconds()
        {
            return bezierCurve.Duration;
        }

        public void Trim(float startTimeInSeconds, float endTimeInSeconds, bool moveStartToZero)
        {
            bezierCurve = bezierCurve.Trim(startTimeInSeconds, endTimeInSeconds);
            if (moveStartToZero)
            {
                // Offsetting by minus its own start puts the kept part at time 0; a part kept from
                // 2 s to 3 s then runs from 0 s to 1 s.
                bezierCurve = bezierCurve.Offset(-bezierCurve.StartTime);
            }
        }

        public bool FallsInRange(float startTimeInSeconds, float endTimeInSeconds)
        {
            // An overlap test with strict comparisons, so a curve that only touches the range at
            // one end is out. Example: a curve from 1 s lasting 2 s against a range from 3 s to 5
            // s gives 1 < 5, but 1 + 2 > 3 is false.
            return bezierCurve.StartTime < endTimeInSeconds && bezierCurve.StartTime + bezierCurve.Duration > startTimeInSeconds;
        }

        public void OffsetStartTimeInMS(long offsetInMS)
        {
            // The 1000f divisor keeps the fraction, so 1500 ms becomes 1.5 s rather than 1 s.
            bezierCurve = bezierCurve.Offset(offsetInMS / 1000f);
        }
    }
}
