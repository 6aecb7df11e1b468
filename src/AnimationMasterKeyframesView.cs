/*
 * Keeps one marker for each frame where any monitored animation track has a keyframe, and keeps
 * those markers' positions and selected look in step with the tracks and the keyframe selection.
 * Two maps hold the shared state: frame to marker, and frame to the set of tracks that have a
 * keyframe there. HandleTrackKeyframesChanged brings both maps up to date for one track, and it
 * runs again after track changes, keyframe events and undo-stack changes, each followed by
 * UpdateSelectionStates. Configure registers for events and selection changes, and Destroy removes
 * both registrations.
 */
using JalveVio.Bottango;
using JalveVio.Bottango.Articulation;
using JalveVio.Bottango.Elements;
using JalveVio.Bottango.UI;
using JalveVio.Core.Events;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using System;
using System.Linq;

public class AnimationMasterKeyframesView : MonoBehaviour, IEventResponder
{
    [SerializeField] private GameObject keyframeTemplate;
    [SerializeField] private TimeStampView timeStampView;

    [SerializeField] private CanvasGroup cullCanvasGroup;
    [SerializeField] private Transform maskAnchor;


    public List<BotAnimationTrack> tracksToMonitor;
    /// <summary>
    /// Every key here also has an entry in framesToTracks, and HandleTrackKeyframesChanged depends
    /// on that when it indexes framesToTracks by these keys.
    /// </summary>
    Dictionary<int, AnimationMasterKeyframeView> framesToKeyframeView = new Dictionary<int, AnimationMasterKeyframeView>();
    /// <summary>
    /// When a frame's set goes empty, HandleTrackKeyframesChanged destroys that frame's marker.
    /// </summary>
    Dictionary<int, HashSet<BotAnimationTrack>> framesToTracks = new Dictionary<int, HashSet<BotAnimationTrack>>();

    public void Configure(List<BotAnimationTrack> startingTracks)
    {
        EventsManager.Instance.RegisterResponder(this, true);
        SetTracks(startingTracks);

        StudioSelectionManager.Instance.KeyframeSelectionSet.onSelectionChanged += OnKeyframeSelectionChanged;
    }

    /// <summary>
    /// Destroys every marker and rebuilds both maps. The tracks are copied into a new list, so
    /// later AddTrack or RemoveTracks calls leave the caller's list alone.
    /// </summary>
    public void SetTracks(List<BotAnimationTrack> newTracks)
    {
        foreach (var kvp in framesToKeyframeView)
        {
            Destroy(kvp.Value.gameObject);
        }
        framesToKeyframeView = new Dictionary<int, AnimationMasterKeyframeView>();
        framesToTracks = new Dictionary<int, HashSet<BotAnimationTrack>>();
        tracksToMonitor = new List<BotAnimationTrack>();

        tracksToMonitor.AddRange(newTracks);
        foreach (BotAnimationTrack track in tracksToMonitor)
        {
            HandleTrackKeyframesChanged(track);
        }
    }
    public void AddTrack(BotAnimationTrack track)
    {
        // A track that is already monitored is ignored, so its markers are not built twice.
        if (!tracksToMonitor.Contains(track))
        {
            tracksToMonitor.Add(track);
            HandleTrackKeyframesChanged(track);
            UpdateSelectionStates();
        }
    }
    public void RemoveTracks(List<BotAnimationTrack> tracks)
    {
        foreach (var track in tracks)
        {
            if (tracksToMonitor.Contains(track))
            {
                tracksToMonitor.Remove(track);                
            }
        }
        // With no monitored tracks left, every marker is dropped directly instead of checking each
        // track.
        if(tracksToMonitor.Count == 0)
        {
            //we removed the only track, so deregister and destroy
            foreach (var kvp in framesToKeyframeView)
            {
                Destroy(kvp.Value.gameObject);
            }
            framesToKeyframeView = new Dictionary<int, AnimationMasterKeyframeView>();
            framesToTracks = new Dictionary<int, HashSet<BotAnimationTrack>>();
        }
        else
        {
            // The removed tracks go first; they are no longer monitored, so each is taken out of
            // the frames where it still has keyframes, and frames left empty lose their markers.
            // The remaining tracks are then checked so any of their frames without a marker gets
            // one.
            foreach (var track in tracks)
            {
                HandleTrackKeyframesChanged(track);
            }
            foreach (var track in tracksToMonitor)
            {
                HandleTrackKeyframesChanged(track);
            }
        }

        UpdateSelectionStates();
    }

    public void Destroy()
    {
        // The null checks let teardown go ahead when the managers are already gone; passing false
        // removes the registration made in Configure.
        if(EventsManager.Instance != null)
            EventsManager.Instance.RegisterResponder(this, false);

        if (StudioSelectionManager.Instance != null)
            StudioSelectionManager.Instance.KeyframeSelectionSet.onSelectionChanged -= OnKeyframeSelectionChanged;
    }

    public void OnDestroy()
    {
        Destroy();
    }

    public void HandleEvent(BaseEvent baseEvent)
    {
        if (baseEvent is UIEvent_AnimationKeyframesAddedToTrack)
        {
            UIEvent_AnimationKeyframesAddedToTrack trackEvent = (UIEvent_AnimationKeyframesAddedToTrack)baseEvent;
            HandleTrackKeyframesChanged(trackEvent.animationTrack);
            UpdateSelectionStates();
        }
        else if (baseEvent is UIEvent_AnimationKeyframesChanged)
        {
            UIEvent_AnimationKeyframesChanged trackEvent = (UIEvent_AnimationKeyframesChanged)baseEvent;
            HandleTrackKeyframesChanged(trackEvent.animationTrack);
            UpdateSelectionStates();

        }
        else if (baseEvent is UIEvent_AnimationKeyframesRemovedFromTrack)
        {
            UIEvent_AnimationKeyframesRemovedFromTrack trackEvent = (UIEvent_AnimationKeyframesRemovedFromTrack)baseEvent;
            HandleTrackKeyframesChanged(trackEvent.animationTrack);
            UpdateSelectionStates();
        }
        else if (baseEvent is UIEvent_UndoStackChanged undoStackChanged)
        {
            // Acts only on stack changes other than a newly issued command, and only when they
            // contain keyframe edits. Each track touched by those edits is checked once.
            if (StudioUndo.CommandStateIsOrContainsType<KeyframeEditedCommandState>(undoStackChanged.commandState) && undoStackChanged.stackChangeType != UIEvent_UndoStackChanged.StackChangeType.CommandIssued)
            {
                List<KeyframeEditedCommandState> keyframeEditStates = StudioUndo.GetCommandStates<KeyframeEditedCommandState>(undoStackChanged.commandState);
                List<BotAnimationTrack> tracksInvolved = new List<BotAnimationTrack>();
                foreach (KeyframeEditedCommandState editedState in keyframeEditStates)
                {
                    if (!tracksInvolved.Contains(editedState.GetKeyframe().animationTrack))
                    {
                        tracksInvolved.Add(editedState.GetKeyframe().animationTrack);
                    }
                }
                foreach (BotAnimationTrack track in tracksInvolved)
                {
                    HandleTrackKeyframesChanged(track);
                }

                UpdateSelectionStates();
            }
        }
        else if (baseEvent is UIEvent_AnimationTimeFrameZoomChanged)
        {
            // Zoom moves markers only horizontally: x comes from timeStampView for the frame, and
            // y is kept.
            foreach (int frame in framesToKeyframeView.Keys)
            {
                RectTransform rectTransform = framesToKeyframeView[frame].transform as RectTransform;
                rectTransform.anchoredPosition = new Vector2(timeStampView.GetRectTransformPositionFromFrame(frame), rectTransform.anchoredPosition.y);
            }
        }
    }
    /// <summary>
    /// Example: tracks A and B, A with keyframes at 10 and 20 and B at 20, so framesToTracks[20] is
    /// {A, B}. If A's keyframe moves from 20 to 30, A is removed from frame 20, whose marker stays
    /// because of B, and a new marker is made for frame 30 with the set {A}.
    /// </summary>
    private void HandleTrackKeyframesChanged(BotAnimationTrack animationTrack)
    {
        HashSet<int> keyframeFrames = new HashSet<int>();
        foreach (BotKeyframe keyframe in animationTrack.keyframes)
        {
            keyframeFrames.Add(keyframe.Frame);
        }

        List<int> currentFrames = framesToKeyframeView.Keys.ToList();
        // A track that is no longer monitored is removed from the frames where it has keyframes
        // now; a monitored track is removed from the frames where it has no keyframe anymore.
        if (!tracksToMonitor.Contains(animationTrack))
        {
            foreach (int frame in keyframeFrames)
            {
                // The guard is needed because an unmonitored track's keyframes can sit at frames
                // that have no marker.
                if (framesToTracks.ContainsKey(frame) && framesToTracks[frame].Contains(animationTrack))
                {
                    framesToTracks[frame].Remove(animationTrack);
                }
            }
        }
        else
        {
            foreach (int frame in currentFrames)
            {
                if (!keyframeFrames.Contains(frame) && framesToTracks[frame].Contains(animationTrack))
                {
                    framesToTracks[frame].Remove(animationTrack);
                }
            }
        }


        // Only frames that existed before this call are checked, so markers created below can
        // never be removed here.
        List<int> framesToRemove = new List<int>();
        foreach (int frame in currentFrames)
        {
            if (framesToTracks[frame].Count == 0)
            {
                framesToRemove.Add(frame);
            }
        }

        foreach (int frame in framesToRemove)
        {
            Destroy(framesToKeyframeView[frame].gameObject);
            framesToKeyframeView.Remove(frame);
            framesToTracks.Remove(frame);
        }

        // The template is active only while cloning, so every clone starts active and the template
        // stays hidden.
        keyframeTemplate.SetActive(true);
        if (tracksToMonitor.Contains(animationTrack))
        {
            foreach (int frame in keyframeFrames)
            {
                if (!currentFrames.Contains(frame))
                {
                    GameObject newInstance = GameObject.Instantiate(keyframeTemplate, this.transform);
                    AnimationMasterKeyframeView masterKeyframeView = newInstance.GetComponent<AnimationMasterKeyframeView>();
                    masterKeyframeView.Configure();
                    
                    framesToKeyframeView.Add(frame, masterKeyframeView);

                    RectTransform rectTransform = newInstance.transform as RectTransform;
                    rectTransform.anchoredPosition = new Vector2(timeStampView.GetRectTransformPositionFromFrame(frame), rectTransform.anchoredPosition.y);

                    if (!framesToTracks.ContainsKey(frame))
                    {
                        framesToTracks.Add(frame, new HashSet<BotAnimationTrack>());
                    }
                }
                // This runs for new frames and for existing ones, so a frame another track already
                // has also gets this track.
                if (!framesToTracks[frame].Contains(animationTrack))
                {
                    framesToTracks[frame].Add(animationTrack);
                }
            }
        }
        keyframeTemplate.SetActive(false);
    }
    public void HandleMasterKeyframeMouseDown(AnimationMasterKeyframeView view, bool add, bool toggle)
    {
        int frame = GetFrameForView(view);
        List<BotKeyframe> keyframes = GetBotKeyframesForFrame(frame);
        List<ISelectable> selectables = new List<ISelectable>();
        foreach (BotKeyframe keyframe in keyframes)
        {
            selectables.Add(keyframe);
        }

        // Add always adds; toggle removes the frame's keyframes only when all of them are
        // selected, and otherwise adds them.
        if (add)
        {
            StudioSelectionManager.Instance.KeyframeSelectionSet.AddToSelection(selectables);
        }
        else if (toggle)
        {
            if (AllKeyframesInFrameSelected(frame))
            {
                StudioSelectionManager.Instance.KeyframeSelectionSet.RemoveFromSelection(selectables);
            }
            else
            {
                StudioSelectionManager.Instance.KeyframeSelectionSet.AddToSelection(selectables);
            }
        }
        else //new single
        {
            // When every keyframe at this frame is already selected, a plain click leaves the
            // whole selection as it is, other frames included.
            if (!AllKeyframesInFrameSelected(frame))
            {
                StudioSelectionManager.Instance.KeyframeSelectionSet.SetSelection(selectables);
            }
        }
    }

    public List<BotKeyframe> GetBotKeyframesForView(AnimationMasterKeyframeView view)
    {
        return GetBotKeyframesForFrame(GetFrameForView(view));
    }

    /// <summary>
    /// Gets one keyframe for each track in the frame's set through GetKeyframeFromFrame. A frame
    /// with no entry makes the dictionary indexer throw KeyNotFoundException.
    /// </summary>
    public List<BotKeyframe> GetBotKeyframesForFrame(int frame)
    {
        List<BotKeyframe> keyframes = new List<BotKeyframe>();
        foreach (BotAnimationTrack track in framesToTracks[frame])
        {
            keyframes.Add(track.GetKeyframeFromFrame(frame));
        }

        return keyframes;
    }

    /// <summary>
    /// A frame with no tracks counts as all selected, because the loop never runs.
    /// </summary>
    public bool AllKeyframesInFrameSelected(int frame)
    {
        List<BotKeyframe> keyframes = GetBotKeyframesForFrame(frame);
        bool allSelected = true;
        foreach (BotKeyframe keyframe in keyframes)
        {
            if (!StudioSelectionManager.Instance.KeyframeSelectionSet.itemIsSelected(keyframe))
            {
                allSelected = false;
                break;
            }
        }
        return allSelected;
    }

    private void OnKeyframeSelectionChanged(List<ISelectable> selectedItems, List<ISelectable> newlySelected, List<ISelectable> unselected)
    {
        UpdateSelectionStates();
    }

    /// <summary>
    /// For example, a frame shared by two tracks where only one keyframe is selected shows as
    /// unselected.
    /// </summary>
    private void UpdateSelectionStates()
    {
        foreach (int frame in framesToKeyframeView.Keys)
        {
            framesToKeyframeView[frame].SetSelected(AllKeyframesInFrameSelected(frame));
        }
    }

    /// <summary>
    /// Searches the markers one by one; when the view is not found it logs an error and returns
    /// frame 0.
    /// </summary>
    public int GetFrameForView(AnimationMasterKeyframeView view)
    {
        foreach(int frame in framesToKeyframeView.Keys)
        {
            if(framesToKeyframeView[frame] == view)
            {
                return frame;
            }
        }

        Debug.LogError($"Cannot find frame for view");
        return 0;
    }

    /// <summary>
    /// The frame is mapped to a fresh clone while the dragged original, hidden by its own
    /// OnBeginDrag, keeps running the drag. framesToTracks is left alone, and the clone starts out
    /// showing as selected.
    /// </summary>
    public void SetDraggedKeyframeView(AnimationMasterKeyframeView view)
    {
        int frame = GetFrameForView(view);
        GameObject newInstance = GameObject.Instantiate(keyframeTemplate, this.transform);
        newInstance.SetActive(true);

        framesToKeyframeView.Remove(frame);
        framesToKeyframeView.Add(frame, newInstance.GetComponent<AnimationMasterKeyframeView>());
        framesToKeyframeView[frame].Configure();
        RectTransform rectTransform = newInstance.transform as RectTransform;
        rectTransform.anchoredPosition = new Vector2(timeStampView.GetRectTransformPositionFromFrame(frame), rectTransform.anchoredPosition.y);

        framesToKeyframeView[frame].SetSelected(true);
    }

    public void Update()
    {
        // Shows the markers while this object is below maskAnchor and hides them above it; at the
        // same height alpha is left unchanged, and it is only written when it needs to change.
        if(transform.position.y < maskAnchor.position.y && cullCanvasGroup.alpha < 1f)
        {
            cullCanvasGroup.alpha = 1f;
        }
        else if(transform.position.y > maskAnchor.position.y && cullCanvasGroup.alpha > 0f)
        {
            cullCanvasGroup.alpha = 0f;
        }


    }
}
