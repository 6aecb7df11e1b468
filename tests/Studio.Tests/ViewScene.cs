using System;
using System.Collections.Generic;
using System.Reflection;
using JalveVio.Bottango.Articulation;
using JalveVio.Bottango.UI;
using JalveVio.Core.Events;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

/// <summary>
/// The animation panel wired as the scene wires it, over a clip of 100 frames at 10 fps:
/// 10 px a frame, 55 px graph offset, movement 0..1 at y 20..220.
/// </summary>
internal sealed class ViewScene : IDisposable
{
    public readonly BotAnimationClip clip = new BotAnimationClip("clip", 10, 100);
    public readonly Sprite selected = new Sprite(), unselected = new Sprite(), offSelected = new Sprite();
    public readonly GameObject root = new GameObject();
    public readonly RectTransform content, maskAnchor;
    public readonly AnimationPanel panel;
    public readonly AnimationKeyframesView_Graph graph;
    public readonly AnimationMasterKeyframesView master;
    public readonly TimeStampView time;
    public readonly AnimationTracksView tracks;
    public readonly UIBoxSelection box;
    public readonly UILineRenderer lineTemplate;
    public readonly ScrollRect scroll;

    public ViewScene(bool renderMovementOnly = true)
    {
        new EventsManager();
        new StudioUndo();
        new JalveVio.Bottango.StudioSelectionManager();
        new AnimationManager().selectedAnimationClip = clip;
        new PartDepot();
        root.SetActive(false);
        time = Add<TimeStampView>(root);
        tracks = Add<AnimationTracksView>(root);
        scroll = Add<ScrollRect>(root);
        Add<ScrollListMatcherOrchestrator>(root);
        box = Add<UIBoxSelection>(root);
        graph = Add<AnimationKeyframesView_Graph>(root);
        (graph.transform as RectTransform).sizeDelta = new Vector2(1000f, 240f);
        content = Add<RectTransform>(graph.gameObject);
        master = Add<AnimationMasterKeyframesView>(root);
        Add<KeyframeDragHandler>(root);
        panel = Add<AnimationPanel>(root);
        (string, object)[] sceneFields =
        {
            ("renderMovementOnly", renderMovementOnly), ("scrollRect", scroll), ("leader", scroll), ("timeStampView", time), ("tracksView", tracks),
            ("colors", Add<AnimationTrackColors>(root)), ("trackColors", new List<TrackColors> { new TrackColors { primary = Color.red }, new TrackColors { primary = Color.green } }),
            ("keyframeSpawnParent", content), ("container", content), ("boxSelection", box), ("box", Add<RectTransform>(root)), ("graphView", graph),
            ("masterKeyframesView", master), ("keyframesViews", new List<AnimationKeyframesView> { graph }), ("maskAnchor", maskAnchor = Add<RectTransform>(root)),
            ("lineTemplate", lineTemplate = Add<UILineRenderer>(content.gameObject, false)), ("handleLineTemplate", Add<UILineRenderer>(content.gameObject, false)),
            ("handleTemplate", Add<KeyframeHandle>(content.gameObject, false)), ("keyframeViewTemplate", Add<AnimationKeyframeView>(content.gameObject, false)),
            ("keyframeViewTemplateTrigger", Add<AnimationKeyframeView>(content.gameObject, false)), ("keyframeViewTemplateOnOff", Add<AnimationKeyframeViewOnOff>(content.gameObject, false)),
            ("keyframeViewTemplateAudio", Add<AnimationKeyframeViewAudio>(content.gameObject, false)), ("keyframeTemplate", Add<AnimationMasterKeyframeView>(root, false).gameObject),
            ("selectedSprite", selected), ("unselectedSprite", unselected), ("offSelectedSprite", offSelected), ("validColor", Color.white), ("invalidColor", Color.black),
            ("startSizeY", 20f), ("expandedSizeY", 60f),
        };
        foreach (MonoBehaviour behaviour in root.GetComponentsInChildren<MonoBehaviour>(true))
        {
            Set(behaviour, sceneFields);
        }
    }

    public void Start() => root.SetActive(true);

    public BotAnimationTrack Track(IAnimatable animatable, params BotKeyframe[] keyframes)
    {
        BotAnimationTrack track = animatable.CreateNewTrack(clip);
        clip.AddTrack(track);
        track.AddKeyframes(new List<BotKeyframe>(keyframes));
        return track;
    }

    public T Part<T>() where T : Part, new() => PartDepot.Instance.CreatePart<T>(null, Vector3.zero, Quaternion.identity);

    public AnimationKeyframeView View(BotKeyframe keyframe) => graph.GetViewForKeyframe(keyframe);

    public void Dispose() => UnityEngine.Object.Destroy(root);

    /// <summary>
    /// A child object with a T; keyframe views and the master row and its markers also get their
    /// own images, canvas group and waveform.
    /// </summary>
    private static T Add<T>(GameObject parent, bool active = true) where T : Component
    {
        GameObject gameObject = new GameObject(typeof(T).Name);
        gameObject.transform.SetParent(parent.transform, false);
        gameObject.SetActive(active);
        T component = gameObject.transform as T ?? gameObject.AddComponent<T>();
        if (component is AnimationKeyframeView or AnimationMasterKeyframeView or AnimationMasterKeyframesView)
        {
            Set(component, ("keyframeImage", gameObject.AddComponent<Image>()), ("selectedImageAlt", gameObject.GetComponent<Image>()),
                ("trackColorizeImages", new List<Image> { Add<Image>(gameObject) }), ("cullCanvasGroup", gameObject.AddComponent<CanvasGroup>()),
                ("canvasGroup", gameObject.GetComponent<CanvasGroup>()), ("waveformImageView", gameObject.AddComponent<WaveformImageView>()));
        }
        return component;
    }

    /// <summary>
    /// Sets serialized fields as a scene does, skipping those the object lacks.
    /// </summary>
    private static void Set(object target, params (string name, object value)[] fields)
    {
        foreach ((string name, object value) in fields)
        {
            for (Type type = target.GetType(); type != null; type = type.BaseType)
            {
                type.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)?.SetValue(target, value);
            }
        }
    }
}
