using System.Collections.Generic;
using JalveVio.Bottango.Articulation;
using UnityEngine;

/// <summary>
/// The studio's scene, started, with a clip of 100 frames at 10 fps to open:
/// 10 px a frame, 55 px graph offset, movement 0..1 at y 20..220.
/// </summary>
internal sealed class ViewScene : StudioScene
{
    public readonly BotAnimationClip clip = new BotAnimationClip("clip", 10, 100);

    public ViewScene(bool renderMovementOnly = true) : base(renderMovementOnly) => root.SetActive(true);

    /// <summary>
    /// Opens the clip as the studio opens an animation.
    /// </summary>
    public void Start() => panel.SelectAnimationClip(clip);

    public BotAnimationTrack Track(IAnimatable animatable, params BotKeyframe[] keyframes)
    {
        BotAnimationTrack track = animatable.CreateNewTrack(clip);
        clip.AddTrack(track);
        track.AddKeyframes(new List<BotKeyframe>(keyframes));
        return track;
    }

    public T Part<T>() where T : Part, new() => PartDepot.Instance.CreatePart<T>(null, Vector3.zero, Quaternion.identity);

    public AnimationKeyframeView View(BotKeyframe keyframe) => graph.GetViewForKeyframe(keyframe);
}
