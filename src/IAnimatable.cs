using JalveVio.Bottango.Articulation;

/// <summary>
/// Something that can be animated: it has a driver that expresses targets, makes its own track in
/// a clip and its own live control map.
/// </summary>
public interface IAnimatable
{
    IAnimatableDriver GetAnimatableDriver();
    BotAnimationTrack CreateNewTrack(BotAnimationClip parentClip);
    ILiveControlMap CreateNewControlMap();
}
