using System;
using System.Collections.Generic;
using System.Reflection;
using JalveVio.Bottango;
using JalveVio.Bottango.Articulation;
using JalveVio.Bottango.UI;
using JalveVio.Core.Events;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

/// <summary>
/// The animation panel wired as the studio's scene wires it (graph, master row, drag handler, box
/// selection), over a clip of 100 frames at 10 fps: 10 px a frame, movement 0..1 at y 20..220.
/// </summary>
internal sealed class ViewScene : IDisposable
{
    public readonly BotAnimationClip clip = new BotAnimationClip("clip", 10, 100);
    public readonly Sprite selected = new Sprite(), unselected = new Sprite(), offSelected = new Sprite(), offUnselected = new Sprite();
    public readonly GameObject root = new GameObject("Panel");
    public readonly RectTransform content;
    public readonly AnimationPanel panel;
    public readonly AnimationKeyframesView_Graph graph;
    public readonly AnimationMasterKeyframesView master;
    public readonly TimeStampView time;
    public readonly AnimationTracksView tracks;
    public readonly UIBoxSelection box;
    public readonly UILineRenderer lineTemplate;
    public readonly ScrollRect scroll;
    public readonly RectTransform maskAnchor;

    public ViewScene(bool renderMovementOnly = true)
    {
        new EventsManager();
        new StudioUndo();
        new StudioSelectionManager();
        new AnimationManager().selectedAnimationClip = clip;
        new PartDepot();
        root.SetActive(false);
        time = Add<TimeStampView>(root);
        AnimationTrackColors colors = Add<AnimationTrackColors>(root, ("trackColors", new List<TrackColors>
        {
            new TrackColors { primary = Color.red }, new TrackColors { primary = Color.green }, new TrackColors { primary = Color.white },
        }));
        tracks = Add<AnimationTracksView>(root);
        scroll = Add<ScrollRect>(root);
        Add<ScrollListMatcherOrchestrator>(root, ("leader", Add<ScrollRect>(root)), ("matchers", new List<ScrollRect>()));
        box = Add<UIBoxSelection>(root, ("box", Add<RectTransform>(root)));
        graph = Add<AnimationKeyframesView_Graph>(root);
        (graph.transform as RectTransform).sizeDelta = new Vector2(1000f, 240f);
        content = Add<RectTransform>(graph.gameObject);
        lineTemplate = Template<UILineRenderer>(content);
        KeyframeHandle handle = Template<KeyframeHandle>(content, ("container", content), ("graphView", graph));
        Set(graph, ("renderMovementOnly", renderMovementOnly), ("scrollRect", scroll), ("timeStampView", time), ("tracksView", tracks),
            ("colors", colors), ("keyframeSpawnParent", content), ("boxSelection", box), ("lineTemplate", lineTemplate),
            ("handleLineTemplate", Template<UILineRenderer>(content)), ("handleTemplate", handle), ("errorableSprite", new Sprite()), ("solidSprite", new Sprite()),
            ("keyframeViewTemplate", KeyframeTemplate<AnimationKeyframeView>(colors)),
            ("keyframeViewTemplateTrigger", KeyframeTemplate<AnimationKeyframeView>(colors)),
            ("keyframeViewTemplateOnOff", KeyframeTemplate<AnimationKeyframeViewOnOff>(colors, ("offSelectedSprite", offSelected), ("offUnselectedSprite", offUnselected))),
            ("keyframeViewTemplateAudio", KeyframeTemplate<AnimationKeyframeViewAudio>(colors, ("timeStampView", time), ("tracksView", tracks), ("startSizeY", 20f), ("expandedSizeY", 60f))));
        master = Add<AnimationMasterKeyframesView>(root, ("timeStampView", time), ("maskAnchor", maskAnchor = Add<RectTransform>(root)));
        AnimationMasterKeyframeView marker = Template<AnimationMasterKeyframeView>(root.transform,
            ("masterKeyframesView", master), ("container", content), ("boxSelection", box), ("selectedSprite", selected), ("unselectedSprite", unselected));
        Set(marker, ("selectedImageAlt", marker.gameObject.AddComponent<Image>()), ("canvasGroup", marker.gameObject.AddComponent<CanvasGroup>()));
        Set(master, ("cullCanvasGroup", master.gameObject.AddComponent<CanvasGroup>()), ("keyframeTemplate", marker.gameObject));
        Add<KeyframeDragHandler>(root, ("timeStampView", time), ("graphView", graph));
        panel = root.AddComponent<AnimationPanel>();
        Set(panel, ("keyframesViews", new List<AnimationKeyframesView> { graph }), ("masterKeyframesView", master));
    }

    /// <summary>
    /// Wakes the scene; the tracks and keyframes already in the clip are drawn.
    /// </summary>
    public ViewScene Start()
    {
        root.SetActive(true);
        return this;
    }

    public BotAnimationTrack Track(IAnimatable animatable, params BotKeyframe[] keyframes)
    {
        BotAnimationTrack track = animatable.CreateNewTrack(clip);
        clip.AddTrack(track);
        track.AddKeyframes(new List<BotKeyframe>(keyframes));
        return track;
    }

    public T Part<T>() where T : Part, new()
    {
        return PartDepot.Instance.CreatePart<T>(null, Vector3.zero, Quaternion.identity);
    }

    public AnimationKeyframeView View(BotKeyframe keyframe)
    {
        return graph.GetViewForKeyframe(keyframe);
    }

    public void Dispose()
    {
        UnityEngine.Object.Destroy(root);
    }

    private T KeyframeTemplate<T>(AnimationTrackColors colors, params (string, object)[] fields) where T : AnimationKeyframeView
    {
        T view = Template<T>(content, fields);
        view.gameObject.AddComponent<WaveformImageView>();
        Set(view, ("container", content), ("colors", colors), ("keyframeImage", view.gameObject.AddComponent<Image>()),
            ("trackColorizeImages", new List<Image> { Add<Image>(view.gameObject) }), ("validColor", Color.white), ("invalidColor", Color.black),
            ("selectedSprite", selected), ("unselectedSprite", unselected), ("cullCanvasGroup", view.gameObject.AddComponent<CanvasGroup>()),
            ("waveformImageView", view.GetComponent<WaveformImageView>()));
        return view;
    }

    private static T Template<T>(Transform parent, params (string, object)[] fields) where T : Component
    {
        T template = Add<T>(parent.gameObject, fields);
        template.gameObject.SetActive(false);
        return template;
    }

    private static T Add<T>(GameObject parent, params (string, object)[] fields) where T : Component
    {
        GameObject gameObject = new GameObject(typeof(T).Name);
        gameObject.transform.SetParent(parent.transform, false);
        T component = typeof(T) == typeof(RectTransform) ? gameObject.transform as T : gameObject.AddComponent<T>();
        Set(component, fields);
        return component;
    }

    /// <summary>
    /// Sets serialized fields as a scene does; a field the component does not have is skipped.
    /// </summary>
    private static void Set(object target, params (string name, object value)[] fields)
    {
        foreach ((string name, object value) in fields)
        {
            for (Type type = target.GetType(); type != null; type = type.BaseType)
            {
                FieldInfo field = type.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
                if (field != null)
                {
                    field.SetValue(target, value);
                    break;
                }
            }
        }
    }
}
