/*
 * Defines what a driver offers. ExpressTarget applies a target and GetCurrentTarget reads it back.
 * The minimum and maximum targets bound the range, and the other members report timing, curves,
 * hardware and related animatables.
 */
using System.Collections.Generic;
using JalveVio.Bottango.Articulation;

/// <summary>
/// Expresses targets on an animatable and answers for its range, speeds, curves and hardware.
/// </summary>
public interface IAnimatableDriver
{
    void ExpressTarget(IAnimatableDriverTarget driverTarget);
    IAnimatableDriverTarget GetCurrentTarget();
    IAnimatableDriverTarget GetMinimumTarget();
    IAnimatableDriverTarget GetMaximumTarget();
    /// <summary>
    /// Both speeds are nullable: a move may have no speed to report, so callers must handle null.
    /// </summary>
    float? GetMaximumSpeedOfMoveInSeconds(IAnimatableDriverTarget startTarget, IAnimatableDriverTarget endTarget);
    float? GetJogSpeedOfMoveInSeconds(IAnimatableDriverTarget startTarget, IAnimatableDriverTarget endTarget);
    List<IMovementCurve> GetAllMovementCurvesForReferenceMovementCurve(IMovementCurve movementCurve, bool includeSiblingsAndSubanimatables = true);
    List<IHardwareEffector> GetHardwareEffectors(bool includeSubAnimatableHardwareEffectors);
    IAnimatable GetAnimatable();
    List<IAnimatable> GetAllSubAnimatables(bool includeSiblings = false);
    List<IAnimatable> GetAllSiblingAnimatables();
    /// <summary>
    /// Maps a target of this driver to targets for its sub animatables, with siblings' targets when
    /// includeSiblings is true.
    /// </summary>
    List<IAnimatableDriverTarget> GetAllSubAnimatableDriverTargetsForThisAnimatableDriverTarget(IAnimatableDriverTarget thisAnimatableDriverTarget, bool includeSiblings);
}
